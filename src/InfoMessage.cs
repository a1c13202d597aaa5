/*
 * Drives one on-screen message banner that can be reached through a static instance. Messages are
 * turned to upper case and shown with up to two secondary lines, and slideOnOff slides the banner
 * on and off. QueueDisplay shows a message at once when the banner is off screen. Otherwise it
 * adds the message to a queue, and Update shows the next one each time the banner is off screen
 * again. A message whose text matches one of the prebuilt cachedMessages meshes shows that mesh;
 * any other text is written into textObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoMessage : MonoBehaviour
{
	public class QueuedMessage
	{
		public string message;
		public string secondaryMessage1;
		public string secondaryMessage2;
		public bool background;

		public QueuedMessage(string _message, string _secondaryMessage1, string _secondaryMessage2, bool _background)
		{
			message = _message;
			secondaryMessage1 = _secondaryMessage1;
			secondaryMessage2 = _secondaryMessage2;
			background = _background;
		}
	}

	/// <summary>
	/// Set in Awake, so the instance returned is the last InfoMessage that woke.
	/// </summary>
	private static InfoMessage infoMessageInstance;

	public TextMesh textObject;
	public TextMesh secondaryTextObject1;
	public TextMesh secondaryTextObject2;
	public TextMesh[] cachedMessages;
	private Dictionary<string, TextMesh> cachedMessagedMap = new Dictionary<string, TextMesh>(10);
	private TextMesh currentTextMesh;
	private TextMesh currentSecondaryTextMesh1;
	private TextMesh currentSecondaryTextMesh2;
	public SlideOnOff slideOnOff;
	public Renderer backgroundRenderer;
	public SlideOnOff showHideSlideOnOff;

	private Queue<QueuedMessage> queuedMessages = new Queue<QueuedMessage>(3);

	public static InfoMessage GetInstance()
	{
		return infoMessageInstance;
	}

	private void Awake()
	{
		infoMessageInstance = this;

		textObject.renderer.enabled = false;

		for (int i = 0; i < cachedMessages.Length; i++)
		{
			TextMesh cachedMessage = cachedMessages[i];
			// The key is the mesh's text as set in the editor. Display looks keys up by the
			// upper-cased message, so only meshes whose text is already upper case can be found.
			// If two meshes have the same text, the later one replaces the earlier one.
			cachedMessagedMap[cachedMessage.text] = cachedMessage;
			cachedMessage.renderer.enabled = false;
		}
	}

	public void Hide()
	{
		showHideSlideOnOff.SlideOff();
	}

	public void Show()
	{
		showHideSlideOnOff.SlideOn();
	}

	public float GetFullDisplayTime()
	{
		// The total time covers sliding on and sliding off only, with no extra on-screen time.
		return slideOnOff.GetSlideOnLength() + slideOnOff.GetSlideOffLength();
	}

	public void QueueDisplay(string message, bool background)
	{
		QueueDisplay(message, string.Empty, string.Empty, background);
	}

	public void QueueDisplay(string message, string secondaryMessage1, string secondaryMessage2, bool background)
	{
		if (slideOnOff.OnScreen() == false)
		{
			Display(message, secondaryMessage1, secondaryMessage2, true /* autoSlideOff */, background);
		}
		else
		{
			// Queued messages are shown later by Update with automatic slide-off and no extra
			// display time.
			queuedMessages.Enqueue(new QueuedMessage(message, secondaryMessage1, secondaryMessage2, background));
		}
	}

	public float Display(string message, bool autoSlideOff, bool background)
	{
		return Display(message, string.Empty, string.Empty, autoSlideOff, 0.0f, background);
	}

	public float Display(string message, string secondaryMessage1, string secondaryMessage2, bool autoSlideOff, bool background)
	{
		return Display(message, secondaryMessage1, secondaryMessage2, autoSlideOff, 0.0f, background);
	}

	public float Display(string message, bool autoSlideOff, float additionalDisplayTime, bool background)
	{
		return Display(message, string.Empty, string.Empty, autoSlideOff, additionalDisplayTime, background);
	}

	public float Display(string message, string secondaryMessage1, string secondaryMessage2, bool autoSlideOff, float additionalDisplayTime, bool background)
	{
		// The text is upper-cased here and in HideMessage, so comparisons with the shown meshes
		// match regardless of the caller's casing.
		message = message.ToUpper();
		secondaryMessage1 = secondaryMessage1.ToUpper();
		secondaryMessage2 = secondaryMessage2.ToUpper();

		// If we're already on screen, with the same message,
		// then just ignore this call.

		if (slideOnOff.OnScreen() &&
			message == currentTextMesh.text &&
			secondaryMessage1 == currentSecondaryTextMesh1.text &&
			secondaryMessage2 == currentSecondaryTextMesh2.text)
		{
			// A call made while the exact same three strings are on screen returns 0 instead of
			// the slide-on time.
			return 0f;
		}

		backgroundRenderer.enabled = background;

		// The meshes from the previous message are hidden before the new ones are chosen, so a
		// cached mesh and textObject never show together.
		if (currentTextMesh != null)
		{
			currentTextMesh.renderer.enabled = false;
		}

		if (currentSecondaryTextMesh1 != null)
		{
			currentSecondaryTextMesh1.renderer.enabled = false;
		}

		if (currentSecondaryTextMesh2 != null)
		{
			currentSecondaryTextMesh2.renderer.enabled = false;
		}

		if (cachedMessagedMap.ContainsKey(message))
		{
			currentTextMesh = cachedMessagedMap[message];
		}
		else
		{
			textObject.text = message;
			currentTextMesh = textObject;
		}

		secondaryTextObject1.text = secondaryMessage1;
		currentSecondaryTextMesh1 = secondaryTextObject1;

		secondaryTextObject2.text = secondaryMessage2;
		currentSecondaryTextMesh2 = secondaryTextObject2;
		
		if (currentTextMesh != null)
		{
			currentTextMesh.renderer.enabled = true;
		}

		// Empty secondary lines stay hidden even though their meshes become current.
		if (currentSecondaryTextMesh1 != null && currentSecondaryTextMesh1.text != string.Empty)
		{
			currentSecondaryTextMesh1.renderer.enabled = true;
		}

		if (currentSecondaryTextMesh2 != null && currentSecondaryTextMesh2.text != string.Empty)
		{
			currentSecondaryTextMesh2.renderer.enabled = true;
		}

		// The slide settings are set before SlideOn, and its return value goes back to the caller.
		slideOnOff.automaticSlideOff = autoSlideOff;
		slideOnOff.additionalOnTime = additionalDisplayTime;

		return slideOnOff.SlideOn();
	}

	public float HideMessage(string message)
	{
		return HideMessage(message, string.Empty, string.Empty);
	}

	public float HideMessage(string message, string secondaryMessage1, string secondaryMessage2)
	{
		message = message.ToUpper();
		secondaryMessage1 = secondaryMessage1.ToUpper();
		secondaryMessage2 = secondaryMessage2.ToUpper();

		// The banner slides off only if all three strings, after upper-casing, match what is shown
		// now. Otherwise 0 is returned.
		if (slideOnOff.OnScreen() &&
			currentTextMesh.text == message &&
			currentSecondaryTextMesh1.text == secondaryMessage1 &&
			currentSecondaryTextMesh2.text == secondaryMessage2)
		{
			return slideOnOff.SlideOff();
		}

		return 0f;
	}

	public float ForceHideMessage()
	{
		if (!slideOnOff.OnScreen())
			return 0f;

		return slideOnOff.SlideOff();
	}

	public void InstantOff()
	{
		if (!slideOnOff.OnScreen())
			return;

		// Skips the slide-off and puts the banner straight into its end-of-slide-off state.
		slideOnOff.ResetAtEndOfOff();
	}

	void Update()
	{
		// At most one queued message is taken per frame, and only while the banner is off screen.
		// Because Display slides the banner back on, the next message waits until this one has
		// slid off.
		if (queuedMessages.Count > 0 && slideOnOff.OnScreen() == false)
		{
			QueuedMessage queuedMessage = queuedMessages.Dequeue();
			Display(queuedMessage.message, queuedMessage.secondaryMessage1, queuedMessage.secondaryMessage2, true, queuedMessage.background);
		}
	}
}

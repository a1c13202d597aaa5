using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// An editor-wired event: a list of listeners, each calling a method by name on a target GameObject or Component.
/// </summary>
[Serializable]
public class Invoker
{
	[Serializable]
	public class Listener
	{
		public enum ArgumentType
		{
			None,
			Object,
			Int,
			Float,
			String,
			Bool
		}

		public UnityEngine.Object target;	///< A GameObject or a Component.
		public string targetPath = string.Empty;	///< Or the . delimited game object names of the target (e.g. "UIManager.StoreMenu"), found when initialised.
		public string methodName = string.Empty;

		public ArgumentType argumentType = ArgumentType.None;	///< The argument sent when the invoker is fired without parameters.
		public UnityEngine.Object objectArgument;
		public int intArgument;
		public float floatArgument;
		public string stringArgument = string.Empty;
		public bool boolArgument;

		GameObject targetObject;

		public void Initialise()
		{
			if(target is GameObject)
			{
				targetObject = (GameObject)target;
			}
			else if(target is Component)
			{
				targetObject = ((Component)target).gameObject;
			}
			else if(targetPath != string.Empty)
			{
				string[] names = targetPath.Split('.');
				targetObject = GameObject.Find(names[0]);
				for(int i = 1; i < names.Length && targetObject != null; i++)
				{
					Transform child = targetObject.transform.Find(names[i]);
					targetObject = child != null ? child.gameObject : null;
				}
			}
		}

		object Argument()
		{
			switch(argumentType)
			{
				case ArgumentType.Object:
					return objectArgument;
				case ArgumentType.Int:
					return intArgument;
				case ArgumentType.Float:
					return floatArgument;
				case ArgumentType.String:
					return stringArgument;
				case ArgumentType.Bool:
					return boolArgument;
			}
			return null;
		}

		public void Fire(string invokerName, bool debug, object[] parameters)
		{
			if(targetObject == null)
			{
				Initialise();
			}
			if(targetObject == null)
			{
				Debug.LogWarning(GetType().Name + ".Fire(): " + invokerName + " has no target for " + methodName + ".");
				return;
			}

			if(parameters == null || parameters.Length == 0)
			{
				parameters = argumentType == ArgumentType.None ? new object[0] : new object[] { Argument() };
			}

			if(debug)
			{
				Debug.Log(GetType().Name + ".Fire(): " + invokerName + " calling " + methodName + " on " + targetObject.name + " with " + parameters.Length + " parameter(s).");
			}

			if(target is Component || parameters.Length > 1)
			{
				// A wired script is called itself; with more than one parameter SendMessage can't be used, so each script of the target is called.
				Component[] components = target is Component ? new Component[] { (Component)target } : targetObject.GetComponents<MonoBehaviour>();
				for(int i = 0; i < components.Length; i++)
				{
					MethodInfo[] methods = components[i].GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					for(int j = 0; j < methods.Length; j++)
					{
						if(methods[j].Name == methodName && methods[j].GetParameters().Length == parameters.Length)
						{
							methods[j].Invoke(components[i], parameters);
							break;
						}
					}
				}
			}
			else if(parameters.Length == 0)
			{
				targetObject.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				targetObject.SendMessage(methodName, parameters[0], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public string name;
	public bool readOnlyName;	///< The name is set by code and not edited.
	public bool debugInvoker;
	public Listener[] listeners = new Listener[0];

	// Copies of a serialized Invoker are made with this.
	Invoker()
	{
	}

	public Invoker(string name, bool readOnlyName)
	{
		this.name = name;
		this.readOnlyName = readOnlyName;
	}

	public void InitialiseInvokers()
	{
		for(int i = 0; i < listeners.Length; i++)
		{
			listeners[i].Initialise();
		}
	}

	public void Fire(bool debug)
	{
		for(int i = 0; i < listeners.Length; i++)
		{
			listeners[i].Fire(name, debug || debugInvoker, null);
		}
	}
}

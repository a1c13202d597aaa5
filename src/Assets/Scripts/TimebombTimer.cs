using UnityEngine;

// The HUD countdown of Timebomb mode (tag "TimebombTimer"). HeroTime holds a reference to it.
public class TimebombTimer : MonoBehaviour
{
}

using UnityEngine;

// An enemy's hat (with a Helmet on the same object): a shot or a blast knocks it off his head, once.
[RequireComponent(typeof(Helmet))]
public class CharlieHatShot : Shootable
{
	private bool shotOff = false;

	public override void Shot(OnShotParameters parameters)
	{
		if (shotOff)
		{
			return;
		}
		base.Shot(parameters);

		shotOff = true;
		GetComponent<Helmet>().FlyOff();
	}
}

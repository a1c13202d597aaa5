/*
 * Point values per score event; several names share a value, including many set to zero.
 */
using UnityEngine;

public enum ScoreValues {
	CharlieKill		= 1,
	ComboPoint		= 1,
	Accuracy		= 10,
	Pickup			= 100,
	GrenadeKill		= 5,
	HatShot			= 0,
	BarrelKill		= 0,
	RapidKill		= 0,
	MultiHit5		= 0,
	MultiHit10		= 0,
	MultiHit15		= 0,
	MultiHit20		= 0
}

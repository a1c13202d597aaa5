/*
 * Wraps Store.RestoreCompletedTransactions in a private, parameterless MonoBehaviour method.
 */
using UnityEngine;

public class StoreHelper : MonoBehaviour 
{
	void RestoreCompletedTransactions()
	{
		Store.RestoreCompletedTransactions();
	}
}

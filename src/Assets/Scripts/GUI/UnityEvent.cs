/*
 * Pairs an expected parameter signature with an Invoker that holds the listeners.
 * ParametersSupported checks a method's parameters against the signature, InspectorNamePostfix
 * formats the signature for display, and Fire passes the arguments to each current listener along
 * with the invoker's name.
 */
using UnityEngine; // for serialization
using System;


[Serializable]
public class UnityEvent
{
	public System.Type[] parameterTypes;
	public Invoker invoker;
	
    public UnityEvent()
	{
		parameterTypes = null;
		invoker = new Invoker("UnityEvent", false);
	}

	public UnityEvent(params System.Type[] parameterTypes)
	{
		this.parameterTypes = parameterTypes;

		invoker = new Invoker("Unity Event", false);
	}

	public UnityEvent(string name, bool readOnlyName, params System.Type[] parameterTypes)
	{
		invoker = new Invoker(name, readOnlyName);

		this.parameterTypes = parameterTypes;
	}

	public string name
	{
		get
		{
			return invoker.name;
		}
		set
		{
			invoker.name = value;
		}
	}

	public string InspectorNamePostfix()
	{
		// A null signature gives " ()"; types int and string give " (  Int32, String )", with two
		// spaces after the opening bracket; an empty array gives " (  )".
		if(parameterTypes == null)
		{
			return " ()";
		}
		string postfix = " ( ";
		bool first = true;
		for(int i = 0; i < parameterTypes.Length; ++i)
		{
			Type param = parameterTypes[i];
			if(first)
			{
				first = false;
			}
			else
			{
				postfix += ",";
			}
			postfix += " " + param.Name;
		}
		postfix += " )";

		return postfix;
	}

	public bool ParametersSupported(System.Reflection.ParameterInfo[] parameters)
	{
		// Check both empty
		if(parameters == null || parameters.Length == 0)
		{
			if(parameterTypes == null || parameterTypes.Length == 0)
			{
				return true;
			}
		}

		// If one is null and the other isn't
		if(parameters == null || parameterTypes == null)
		{
			return false;
		}

		// Check size
		if(parameters.Length != parameterTypes.Length)
		{
			return false;
		}

		// Finally check parameters
		for(int i = 0; i < parameters.Length; ++i)
		{
			// Types must match exactly by position, so a derived or assignable type is rejected.
			if(parameters[i].ParameterType != parameterTypes[i])
			{
				return false;
			}
		}
		return true;
	}

	public void Fire(params object[] parameters)
	{
		Invoker.Listener[] invokersCopy = invoker.listeners;
		
		// A null listeners array means there is nothing to call.
		if (invokersCopy == null)
			return;
						
		for(int i = 0; i < invokersCopy.Length; ++i)
		{
			invokersCopy[i].Fire(invoker.name, invoker.debugInvoker, parameters);
		}
	}
}

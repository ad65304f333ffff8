/*
 * Unity context that uses InitializerContextMain as its composition root.
 */
using IoC;
using UnityEngine;

public class InitializerContext : UnityContext<InitializerContextMain> 
{
	public InitializerContext ()
	{
	}
}

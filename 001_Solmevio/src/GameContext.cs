/*
 * Unity context that uses Main as its composition root.
 */
using IoC;
using UnityEngine;

public class GameContext : UnityContext<Main>
{
	public GameContext ()
	{
	}


}

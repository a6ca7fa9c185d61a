/*
 * Keeps this object across scene loads and opens the title scene on start.
 */
using Torrivik.Game;
using Torrivik.Game.Unity;
using UnityEngine;

public class GameController : MonoBehaviour 
{

	public GameController ()
	{

	}

	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad (this);
		UnityEngine.Application.LoadLevel("title");
	}
}

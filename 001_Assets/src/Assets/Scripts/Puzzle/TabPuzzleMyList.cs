/*
 * Empty MonoBehaviour whose Start and Update bodies contain no code.
 */
using UnityEngine;
using TMPro;

public class TabPuzzleMyList : MonoBehaviour
{

	void Start()
	{
		
	}

	void Update()
	{
		
	}
}

/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomBloodFx : MonoBehaviour {
	
}

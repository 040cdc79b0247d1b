/*
 * A component holding two private Patrol fields and no behaviour.
 */
using UnityEngine;

public class PatrolTester : MonoBehaviour 
{
	private Patrol patA, patB;
}

/*
 * A Unity component whose Start and Update hooks contain no code.
 */
using UnityEngine;

public class BubbleLogicType : MonoBehaviour
{
	void Start () {
	
	}
	
	void Update () {
		
	}
}

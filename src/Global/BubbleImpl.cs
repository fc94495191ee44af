/*
 * Plain class whose Start and Update methods are both empty.
 */
using UnityEngine;

public class BubbleImpl {
    void Start () {
	
	}
	
	void Update () {
	
	}
}

/*
 * Five seconds after Start, rolls once per frame and plays the attached Animation on a hit; stop
 * halts it and disables rolls, and start re-enables them.
 */
using UnityEngine;
using System.Collections;

public class PlayBtnAnimation : MonoBehaviour {
	
	private Animation target;
	public  int rate = 2;
	private bool mStop = true;
	
	// Use this for initialization
	void Start () {
		if(target==null) target = GetComponent<Animation>();
		StartCoroutine(waitToAnim());
		
	}
	
	IEnumerator waitToAnim(){
		yield return new WaitForSeconds(5f);
		start();
	}
	
	public bool isPlaying(){
		return target.isPlaying;
	}
	
	public void stop(){
		if(isPlaying()){
			target.Stop();
		}
		
		mStop = true;
	}
	
	public void start(){
		mStop = false;
	}
	
	public void play(){
		if(!isPlaying()){
			target.Play();
			target.Sample();
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		if(mStop){
			return;
		}
		
		// The roll is 1 to 999, so rate 2 hits only on 1, about once per 999 frames.
		int v = UnityEngine.Random.Range(1,1000);
		if(v< rate){
			play();
		}
	}
}

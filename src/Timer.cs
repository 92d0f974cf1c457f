/*
 * Blocks the calling thread by spinning until the given number of seconds has passed; one variant
 * sets Time.timeScale to 0 meanwhile.
 */
using System;
using UnityEngine;

public class Timer{

	//timeScaleあり
	public static void PauseWithTimeScale(float time){
        Time.timeScale = 0;
        Pause(time);
        Time.timeScale = 1;
	}

	//timeScaleなし
	public static void Pause(float time){
        long endPause = DateTime.Now.Ticks + (long)(time*1000*1000*10);
        //time秒するまで繰り返す
        do{
    	}while(endPause > DateTime.Now.Ticks);
	}
}

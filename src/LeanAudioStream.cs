/*
 * Streams samples from a float array into audio read buffers through a cursor that
 * OnAudioSetPosition can move.
 */
using UnityEngine;

public class LeanAudioStream
{

	public int position = 0;
	public AudioClip audioClip;
	public float[] audioArr;

	public LeanAudioStream( float[] audioArr){
		this.audioArr = audioArr;
	}

	public void OnAudioRead(float[] data) {
		// Copies from position onward, so position plus data.Length must stay within audioArr.
		for (int i = 0; i < data.Length; ++i) {
			data [i] = audioArr [position];
			++position;
		}
	}

	public void OnAudioSetPosition(int newPosition) {
		position = newPosition;
	}
}

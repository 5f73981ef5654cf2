/*
 * Destroys its own game object time seconds after Start; a time of 0 sets no timer, so it is
 * removed only by calling Destory.
 */
using UnityEngine;
using System;
using UniRx;

//オブジェクトを生成し、一定時間経過で破棄するためのスクリプト
//Object.destroy()の無責任さへの対策
//主な用途としてはUIの一時表示などがあげられる。

public class DestoryObject : MonoBehaviour {
	public int time;
	void Start ()
	{
		if (time != 0) {
			//指定時間を経過したら破棄
			Observable.Timer(TimeSpan.FromSeconds (time)).
			Subscribe(_ => {
				Destory();
			}).AddTo(this);
		}
	}

	public void Destory(){
		DestroyObject (this.gameObject);
	}
}

/*
 * Shows GameData's total magatama count in a Text and refreshes it whenever
 * ObserveEveryValueChanged sees the value change; AddTo ties the subscription to this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class MagatamaScript : MonoBehaviour {

    [SerializeField]
    GameObject Text;

	void Start () {
        Text.GetComponent<Text>().text = GameData.GetInstance().GetAllMagatama().ToString();

        GameData.GetInstance().ObserveEveryValueChanged(x => x.GetAllMagatama())
            .Subscribe(_ => 
            {
                Text.GetComponent<Text>().text = GameData.GetInstance().GetAllMagatama().ToString();
            })
            .AddTo(this);
    }
}

/*
 * On start, tells the CanvasScaler to match height on screens at least as wide as 1370:768, and to
 * match width on narrower screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenAdaptation : MonoBehaviour {

	// Use this for initialization
	void Start () {

        float designWidth = 1370;
        float designHeight = 768;
        float deviceWidth = 0;
        float deviceHeight = 0;
        float designRatio = 0;
        deviceWidth = Screen.width;
        deviceHeight = Screen.height;

        designRatio = designWidth / designHeight;
        float currentRatio = deviceWidth / deviceHeight;
 
        float multiple = 0;
        // Example: a 1024×768 screen has ratio 1.33, below the design ratio of 1.78. The multiple
        // becomes about 1.34, so width is matched.
        if (currentRatio < designRatio)
        {
            multiple = designRatio / currentRatio;
        }
      
        CanvasScaler can = transform.GetComponent<CanvasScaler>();
        if (multiple == 0)
        {
            can.matchWidthOrHeight = 1;
        }
        else
        {
            can.matchWidthOrHeight = 0;
        }
    }
}

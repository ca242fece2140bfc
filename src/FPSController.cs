/*
 * Caps the frame rate at 60 and, once per elapsed second, writes the number of frames counted in
 * that second to fpsLabel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSController : MonoBehaviour
{
    public Text fpsLabel;

    private int frameCount;
    private int oldFrame;
    private float time;

    private void Start()
    {
        Application.targetFrameRate = 60;
    }

    private void Update()
    {
        frameCount++;
        time += Time.deltaTime;

        // The label is rewritten only when the count changes, and any time past one second is
        // dropped when time resets.
        if (time >= 1.0f)
        {
            if (oldFrame != frameCount)
            {
                fpsLabel.text = "Fps:" + frameCount;
                oldFrame = frameCount;
            }
            frameCount = 0;
            time = 0.0f;
        }
    }
}

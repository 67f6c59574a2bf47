/*
 * Runs the tap game each physics step. It hides a special button once its Tap animation is 40%
 * through, and shows the button that matches the head log when that log's type is above 3. Quick
 * key presses speed up the arms animation. CheckTapAndLog clears the head log on a match, and
 * otherwise pauses the music and flags an error. Victory and Reset restart the camera, arms, face
 * and log state.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputControl : MonoBehaviour
{
    public List<GameObject> SpecialButtons = new List<GameObject>();
    public AudioSource ErrorBGM;
    public Animator CameraAnim;
    public FaceConrtol faceConrtol;
    public LogsControl logsControl;
    public ModelPosControl modelPosControl;
    private float pressTime;
    private float tapSpeed;

    void Start()
    {
        for (int i = 0; i < SpecialButtons.Count; i++)
        {
            SpecialButtons[i].SetActive(false);
        }
    }

    void FixedUpdate()
    {
        bool isAllSpecialOff = true;

        for (int j = 0; j < SpecialButtons.Count; j++)
        {
            if (SpecialButtons[j].activeInHierarchy)
            {
                isAllSpecialOff = false;
            }
        }

        for (int a = 0; a < SpecialButtons.Count; a++)
        {
            if (SpecialButtons[a].activeInHierarchy)
            {
                AnimatorStateInfo Anim = SpecialButtons[a].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);

                if (Anim.IsName("Tap") && Anim.normalizedTime >= 0.4f)
                {
                    // Setting the flag here lets a new special button appear in the same step that
                    // the finished one is hidden.
                    isAllSpecialOff = true;
                    SpecialButtons[a].SetActive(false);
                }
            }
        }

        if (isAllSpecialOff && logsControl.logs.Count != 0)
        {
            if (logsControl.logs[0].logType > 3)
            {
                for (int i = 0; i < SpecialButtons.Count; i++)
                {
                    // Log type 4 maps to the first special button, 5 to the second, and so on.
                    if (logsControl.logs[0].logType == i + 4)
                    {
                        SpecialButtons[i].SetActive(true);
                    }
                }
            }
        }

        // This is the reciprocal of the seconds since the last key press, and the small offset
        // prevents division by zero. For example, 0.25 s gives about 4, so the arm speed becomes
        // 4*0.3+0.7 = 1.9.
        tapSpeed = 1/(Time.time - pressTime + 0.0001f);

        if(tapSpeed > 1)
        {
            modelPosControl.armsAnim.speed = tapSpeed * 0.3f + 0.7f;
        }

        else
        {
            modelPosControl.armsAnim.speed = 1;
        }

        // pressTime is updated after the speed is computed, so a press changes the speed from the
        // next step.
        if(Input.anyKeyDown)
        {
            pressTime = Time.time;
        }
    }

    public void CheckTapAndLog(int index)
    {
        // Only the head log is checked, and a mismatch leaves it in place.
        modelPosControl.changeState(index);

        if (logsControl.logs.Count != 0)
        {
            if (logsControl.logs[0].logType == index)
            {
                logsControl.Delete();
            }

            else
            {
                ErrorBGM.Play();
                logsControl.logs[0].Error();
                logsControl.ErrorStop();
            }
        }
    }

    public void Victory()
    {
        CameraAnim.Play("Victory", 0, 0.0f);
        tapSpeed = 1;
        modelPosControl.armsAnim.Play("Victory", 0, 0.0f);
        faceConrtol.SetFaceState(4);
        modelPosControl.changeState(1);
        logsControl.logsPercent = 1;
    }

    public void Reset()
    {
        CameraAnim.Play("Idle", 0, 0.0f);
        modelPosControl.armsAnim.Play("Arms", 0, 0.0f);
        faceConrtol.SetFaceState(0);
        // Rewinding logindex before the loop makes Create draw entries from the start of the data
        // again.
        logsControl.logsData.logindex = 0;
        logsControl.timer.clock = 0;
        logsControl.audioTimer = 0;
        // A value of -1 makes LogsControl.Update pause the track at once, because playback time
        // divided by length is never below zero.
        logsControl.logsPercent = -1;
        logsControl.audioSource.Stop();
        logsControl.timer.Text_minute.text = "00";
        logsControl.timer.Text_second.text = "00";
        logsControl.timer.Text_point.text = "00";

        for (int i = 0; i < logsControl.logsData.data.Count; i++)
        {
            logsControl.Create();
        }
    }
}

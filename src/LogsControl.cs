/*
 * Owns the queue of on-screen logs and ties progress through them to music playback. Create fills
 * the queue from LogsData, and FixedUpdate renumbers the rows so they slide up. Delete removes the
 * head, resumes the audio, sets the face by progress and triggers victory when the queue is empty.
 * Update pauses the track once playback passes logsPercent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogsControl : MonoBehaviour
{
    public List<Log> logs = new List<Log>();
    public AudioSource startbgm;
    public AudioSource audioSource;
    public AudioClip audioClip;
    public float audioTimer;
    public float logsPercent = -1;
    public Timer timer;
    public InputControl inputControl;
    public GameObject logPrefab;
    public Transform logsParent;
    public LogsData logsData;
    private float tapTimer;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < logsData.data.Count; i++)
        {
            Create();
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < logs.Count; i++)
        {
            logs[i].SetListIndex(i);
        }
    }

    private void Update()
    {
        if (logsPercent <= audioSource.time / audioClip.length)
        {
            // Remembers the position so that Delete can resume from it.
            audioTimer = audioSource.time;
            audioSource.Pause();
        }
    }

    public void startbgmOn()
    {
        startbgm.Play();
        startbgm.time = 0;
        inputControl.modelPosControl.changeState(2);
        inputControl.faceConrtol.SetFaceState(Random.Range(0, 4));
    }

    public void startbgmOff()
    {
        startbgm.Stop();
    }

    public void Create()
    {
        // Rows start far above and ease down to their slot through Log.FixedUpdate.
        Vector3 position = new Vector3(0, 2000, 0);
        GameObject log = Instantiate(logPrefab, position, logsParent.rotation, logsParent);
        Log logscript = log.GetComponent<Log>();
        logscript.SetLogText(logsData.Getlog());
        logs.Add(logscript);
    }

    public void Delete()
    {
        if (logs.Count != 0)
        {
            tapTimer = Time.time;

            if (!audioSource.isPlaying)
            {
                audioSource.Play();
                audioSource.time = audioTimer;
            }

            // This is the fraction of entries cleared, including this one, scaled by 0.95 so the
            // music stops short of the end until Victory sets it to 1. For example, with 20
            // entries and 20 left, it gives 0.95*1/20 = 0.0475.
            logsPercent = 0.95f * ((float)(logsData.data.Count - logs.Count + 1) / logsData.data.Count);

            if (logsPercent < 0.25)
            {
                inputControl.faceConrtol.SetFaceState(0);
            }

            // Values of exactly 0.25, 0.5 or 0.75 match no branch and leave the face unchanged.
            if (logsPercent > 0.25 && logsPercent < 0.5)
            {
                inputControl.faceConrtol.SetFaceState(1);
            }

            if (logsPercent > 0.5 && logsPercent < 0.75)
            {
                inputControl.faceConrtol.SetFaceState(2);
            }

            if (logsPercent > 0.75 && logsPercent < 1)
            {
                inputControl.faceConrtol.SetFaceState(3);
            }

            timer.TimerStart();

            // Index -1 sends the removed row upward while it plays its Delete animation.
            logs[0].SetListIndex(-1);
            logs[0].Delete();
            logs.Remove(logs[0]);

            if (logs.Count == 0)
            {
                inputControl.Victory();
                timer.TimerStop();
            }
        }
    }

    public void ErrorStop()
    {
        // Moves the saved position to the point matching current progress, so the next Delete
        // resumes there.
        audioTimer = logsPercent * (audioClip.length);
        audioSource.Pause();
    }
}

/*
 * Counts physics steps while running and writes them as zero-padded minutes, seconds and
 * hundredths.
 */
using UnityEngine.UI;
using UnityEngine;

public class Timer : MonoBehaviour
{
    public Text Text_minute;
    public Text Text_second;
    public Text Text_point;
    public float clock;
    bool iscounting;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    void FixedUpdate()
    {
        if (iscounting)
        {
            clock++;
            // Assumes 50 steps per second, so clock 130 shows 60 hundredths and 2 seconds. Seconds
            // wrap at 60, and minutes wrap after 60.
            Text_point.text = ((int)(clock % 50 / 50 * 100)).ToString("f0");
            Text_second.text = ((int)(clock % 3000 / 50)).ToString("f0");
            Text_minute.text = ((int)(clock % 180000 / 50 / 60)).ToString("f0");

            // Single digits get a leading zero, and the modulo keeps each value to two digits.
            if(Text_point.text.Length == 1)
            {
                Text_point.text = "0" + Text_point.text;
            }

            if(Text_second.text.Length == 1)
            {
                Text_second.text = "0" + Text_second.text;
            }

            if (Text_minute.text.Length == 1)
            {
                Text_minute.text = "0" + Text_minute.text;
            }
        }
    }

    public bool IsCounting()
    {
        return iscounting;
    }

    public void TimerStart()
    {
        iscounting = true;
    }

    public void TimerStop()
    {
        iscounting = false;
    }
}

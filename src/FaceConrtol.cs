/*
 * Shows exactly one face object from the list by index, and toggles the mask and its indicator
 * together. The chosen index is kept so that other code can read it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class FaceConrtol : MonoBehaviour
{
    public GameObject maskButton;
    public GameObject mask;
    public GameObject maskOn;
    public List<GameObject> faces;
    private int faceState;

    public void SetFaceState(int state)
    {
        faceState = state;
        // An index outside the list hides every face.
        for (int i = 0; i < faces.Count; i++)
        {
            if (state == i)
            {
                faces[i].SetActive(true);
            }

            else
            {
                faces[i].SetActive(false);
            }
        }
    }

    public int GetFaceState()
    {
        return faceState;
    }

    public void SwtichMaskState()
    {
        bool OnOff = !mask.activeInHierarchy;
        mask.SetActive(OnOff);
        maskOn.SetActive(OnOff);
    }

    public void HasMaskButton(bool state)
    {
        maskButton.SetActive(state);
    }
}

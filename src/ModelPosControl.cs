/*
 * Switches the model to a numbered state. Shake animators play left, right or front depending on
 * whether the new state is above, below or equal to the old one. The pose animator and the tapped
 * button's animation then follow.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelPosControl : MonoBehaviour
{
    public List<Animator> ShakeAnims = new List<Animator>();
    public List<Animator> ButtonAnims = new List<Animator>();
    public int state;
    public Animator modelPosAnim;
    public Animator armsAnim;

    public void changeState(int state)
    {
        for (int i = 0; i < ShakeAnims.Count; i++)
        {
            if(state > this.state)
            {
                ShakeAnims[i].Play("ShakeLeft", 0, 0);
            }

            else if(state < this.state)
            {
                ShakeAnims[i].Play("ShakeRight", 0, 0);
            }

            else if (state == this.state)
            {
                ShakeAnims[i].Play("ShakeFront", 0, 0);
            }
        }

        this.state = state;
        modelPosAnim.SetInteger("State", state);
        ButtonAnims[state].Play("Tap", 0, 0);
    }
}

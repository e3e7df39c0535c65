/*
 * Plays the Animator reaction that matches an outcome and word type: success with a positive word
 * fires "Hojosama", success with any other type fires "Flattered", and every failure fires
 * "Angry".
 */
using UnityEngine;

public class KingAnimationReaction : MonoBehaviour
{
    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public void React(bool success, WordType wordType)
    {
        if (success)
        {
            if (wordType == WordType.positive)
            {
                _animator.SetTrigger("Hojosama");
            }
            else
            {
                _animator.SetTrigger("Flattered");
            }
        }
        else
        {
            // Both failure branches set the same trigger, so the word type changes nothing when
            // success is false.
            if (wordType == WordType.positive)
            {
                _animator.SetTrigger("Angry");
            }
            else
            {
                _animator.SetTrigger("Angry");
            }
        }
    }
}

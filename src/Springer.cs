/*
 * Bobs the object down and back forever from Awake, and can give it a short rotational punch.
 */
using UnityEngine;
using DG.Tweening;

public class Springer : MonoBehaviour
{
    [SerializeField]
    private float verticalSpringPower = 1.0f;

    private void Awake()
    {
        StartVerticalSpringAnimation();        
    }

    public void StartVerticalSpringAnimation()
    {
        // Moves by -verticalSpringPower relative to the start over 2 s, looping back and forth
        // indefinitely.
        transform.DOLocalMoveY(-verticalSpringPower, 2).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo).SetRelative();
    }

    public void PunchRotation()
    {
        transform.DOPunchRotation(new Vector3(0, 0, 5), 3, 10, 1);
    }
}

/*
 * Word categories; both is 3, the bitwise union of negative and positive.
 */
using UnityEngine;

public enum WordType
{
    negative = 1,
    positive = 2,
    both = 3
}

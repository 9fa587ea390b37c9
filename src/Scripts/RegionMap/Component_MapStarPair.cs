/*
 * SetStarFill shows exactly one of the two star objects: the filled one when true and the unfilled
 * one when false, hiding the other.
 */
using UnityEngine;

public class Component_MapStarPair : MonoBehaviour
{
    public GameObject Star_Unfilled;
    public GameObject Star_Filled;

    public void SetStarFill(bool isFilled)
    {
        if (isFilled)
        {
            Star_Unfilled.SetActive(false);
            Star_Filled.SetActive(true);
        }
        else
        {
            Star_Unfilled.SetActive(true);
            Star_Filled.SetActive(false);
        }
    }
}

/*
 * Shows health as a row of heart images under this object. Initializing rebuilds the row from the
 * prefab, and each change call removes one heart.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;

public class HeartMeter : MonoBehaviour
{
    public Image healthPrefab;

    private List<Image> lifebars = new List<Image>();
        
    public void InitalizeHealth(int healthPoints)
    {
        foreach (var lifebar in lifebars)
        {
            Destroy(lifebar.gameObject);
        }
        
        lifebars.Clear();
        for (int i = 0; i < healthPoints; i++)
        {
            var newLifebar = Instantiate(healthPrefab, transform, false);
            lifebars.Add(newLifebar);
        }
    }

    public void ChangeHealth(int health)
    {
        // Removes the first heart whatever value is passed; with no hearts left, this throws.
        Destroy(lifebars[0].gameObject);
        lifebars.RemoveAt(0);
    }
}

/*
 * Hands out matching back and front materials for shirts, dresses and jeans from a scene-wide
 * instance. Each Give method picks a random index into its backs array, avoiding the index it
 * returned last time. It returns a two-item list with the back first and the front at the same
 * index. Each garment kind keeps its own last index, so picks of one kind do not affect another.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialSharer : MonoBehaviour
{
    public static MaterialSharer instance;
    public Material[] shirtBacks;
    public Material[] shirtFronts;
    public Material[] dressBacks;
    public Material[] dressFronts;
    public Material[] jeansBacks;
    public Material[] jeansFronts;
    /// <summary>
    /// -1 matches no index, so the first pick of each kind is unrestricted.
    /// </summary>
    private int lastShirtBack = -1;
    private int lastDressBack = -1;
    private int lastJeansBack = -1;

    void Start()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public List<Material> GiveShirt()
    {
        List<Material> tmpMaterials = new List<Material>();
        int number = -1;
        // Rerolls until the index differs from the last one; with a single entry it is reused.
        while (number == -1)
        {
            // Random.Range with ints excludes the upper bound, giving 0 to Length - 1. Example:
            // with three shirts and a last pick of 1, only 0 or 2 is kept.
            number = Random.Range(0, shirtBacks.Length);
            if (number == lastShirtBack && shirtBacks.Length > 1)
            {
                number = -1;
            }
            else
            {
                lastShirtBack = number;
            }
        }
        tmpMaterials.Add(shirtBacks[number]);
        // The fronts array is indexed with the back's index, so it needs at least as many entries
        // as the backs.
        tmpMaterials.Add(shirtFronts[number]);
        return tmpMaterials;
    }

    public List<Material> GiveDress()
    {
        List<Material> tmpMaterials = new List<Material>();

        int number = -1;
        while (number == -1)
        {
            number = Random.Range(0, dressBacks.Length);
            if (number == lastDressBack && dressBacks.Length > 1)
            {
                number = -1;
            }
            else
            {
                lastDressBack = number;
            }
        }
        tmpMaterials.Add(dressBacks[number]);
        tmpMaterials.Add(dressFronts[number]);
        return tmpMaterials;
    }

    public List<Material> GiveJeans()
    {
        List<Material> tmpMaterials = new List<Material>();
        int number = -1;
        while (number == -1)
        {
            number = Random.Range(0, jeansBacks.Length);
            if (number == lastJeansBack && jeansBacks.Length > 1)
            {
                number = -1;
            }
            else
            {
                lastJeansBack = number;
            }
        }
        tmpMaterials.Add(jeansBacks[number]);
        tmpMaterials.Add(jeansFronts[number]);
        return tmpMaterials;
    }
}

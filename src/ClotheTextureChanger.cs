/*
 * On the first frame it updates, this component replaces the first two material slots of every
 * renderer in toChangeMaterials. The replacement pair comes from MaterialSharer and is chosen by
 * clotheType.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClotheTextureChanger : MonoBehaviour {
    public int clotheType; //1 shirt, 2 dress, 3jeans
    public GameObject[] toChangeMaterials;

    /// <summary>
    /// Makes ChangeMaterials run once, on the first Update, and not on every frame.
    /// </summary>
    private bool firstUpdate = true;

	void Update() {
        if (firstUpdate) {
            firstUpdate = false;
            ChangeMaterials();
        }
	}


    private void ChangeMaterials() {
        List<Material> materialList = new List<Material>();
        // Types 1, 2 and 3 each ask the sharer for their own pair; materialList starts as a new
        // empty list so the Count check below is never on null.
        switch (clotheType) {
            case 1://shirt
                if (MaterialSharer.instance != null) {
                    materialList = MaterialSharer.instance.GiveShirt();
                }
                break;
            case 2://dress
                if (MaterialSharer.instance != null) {
                    materialList = MaterialSharer.instance.GiveDress();
                }
                break;
            case 3://jeans
                if (MaterialSharer.instance != null) {
                    materialList = MaterialSharer.instance.GiveJeans();
                }
                break;
        }

        // Without a sharer or with another clotheType the garment keeps its own materials.
        if (materialList.Count == 0) {
            return;
        }
        // Each renderer needs at least two material slots.
        for (int i = 0; i < toChangeMaterials.Length; i++) {
            // Renderer.materials returns a copy of the array, so the edited array has to be
            // assigned back before the renderer uses it; only entries 0 and 1 of materialList are
            // read.
            Material[] materials = toChangeMaterials[i].GetComponent<Renderer>().materials;
            materials[0] = materialList[0];
            materials[1] = materialList[1];
            
            toChangeMaterials[i].GetComponent<Renderer>().materials = materials;
        }
    }
	
}

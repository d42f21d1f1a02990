/*
 * Spawns five randomly chosen garments at fixed slots, one at a time, and connects each one to the
 * ironing scene. Awake converts the inspector Euler angles into quaternions once and then calls
 * Create. Create destroys any earlier garments, resets the scene's completion flags, shuffles the
 * prefab list and starts the Create2 coroutine. Create2 instantiates one garment every two seconds
 * and gives its DressMover the bin, dresser, table and a Shuffle chosen by garment type. It also
 * registers the garment at the same index in the iron, the bin and the scene-state arrays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ClotheStateReset : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only when it still refers to this component, so
    /// destroying an older copy does not clear a newer one.
    /// </summary>
    public static ClotheStateReset instance;
   
    public List<GameObject> clothePrefabs = new List<GameObject>();
    public List<GameObject> placeForClothes = new List<GameObject>(); //maxCount 5

    public List<Vector3> rotationV3ForClothes = new List<Vector3>();
    /// <summary>
    /// Built from rotationV3ForClothes in Awake; entry i is the spawn rotation for the garment
    /// placed at placeForClothes[i].
    /// </summary>
    private List<Quaternion> rotationForClothes = new List<Quaternion>();

    public List<GameObject> createdClothes = new List<GameObject>();

    public Iron iron;
    public BinForIrroning binForIrroning;
    public IroningSceneStates ironingSceneStates;
    public GameObject bin;
    public GameObject dresser;
    public GameObject table;
    public Shuffle[] shuffle;

    /// <summary>
    /// Create2 reads indices 0 to 4 of clothePrefabs, placeForClothes, rotationForClothes,
    /// iron.ironingItems, binForIrroning.clothesInside and allClothesDressMovers, so each of them
    /// needs at least this many entries.
    /// </summary>
    private int howManyToCreate = 5;

    void Awake() {
        instance = this;

        // The conversion must come before Create, because the first garment is spawned as soon as
        // the coroutine starts and reads rotationForClothes[0].
        for (int i = 0, count = rotationV3ForClothes.Count; i < count; i++) {
            Quaternion rotationQ = new Quaternion();
            rotationQ.eulerAngles = rotationV3ForClothes[i];
            rotationForClothes.Add(rotationQ);
        }

        Create();
    }

    void OnDestroy() {
        if(instance == this) {
            instance = null;
        }
    }

    /// <summary>
    /// Does nothing on an empty list; otherwise it destroys every stored garment and clears the
    /// list, so a repeated Create starts with none left over.
    /// </summary>
    private void DestroyCreated() {
        if (createdClothes.Count > 0) {
            for (int i = createdClothes.Count, j = 0; j < i; j++) {
                Destroy(createdClothes[j]);
            }
            createdClothes.Clear();
        }
    }

    public void Create() {
        DestroyCreated();
        ironingSceneStates.allClothesIroned = false;
        ironingSceneStates.exitStateChanged = false;
        // Ordering by fresh GUIDs gives a random permutation, so the five prefabs taken by Create2
        // vary from round to round; the shuffled list replaces the field.
        clothePrefabs = clothePrefabs.OrderBy(a => System.Guid.NewGuid()).ToList();

        StartCoroutine(Create2());
    }

    private IEnumerator Create2() {
        for (int i = 0; i < howManyToCreate; i++) {
            GameObject clotheInstance = Instantiate(clothePrefabs[i], placeForClothes[i].transform.position, rotationForClothes[i]);
            // Each garment gets its own empty parent under its slot; DressMover follows this
            // transform in LateUpdate while in the bin and tweens it for the reminder bounce.
            GameObject tmpParent = new GameObject("Tmp Cloth Parent");
            DressMover dressMover = clotheInstance.GetComponent<DressMover>();
            dressMover.binParentTransform = tmpParent.transform;
            dressMover.bin = bin;
            dressMover.dresser = dresser;
            dressMover.table = table;
            ClotheTextureChanger clotheTextureChanger = dressMover.ironningItemRoot.GetComponent<ClotheTextureChanger>();
            // The three Shuffle entries map to clotheType 1, 2 and 3 in order; any other type
            // leaves dressMover.shuffle unassigned.
            switch (clotheTextureChanger.clotheType) {
                case 1://shirt
                    dressMover.shuffle = shuffle[0];
                    break;
                case 2://dress
                    dressMover.shuffle = shuffle[1];
                    break;
                case 3://jeans
                    dressMover.shuffle = shuffle[2];
                    break;
            }

            IroningItem ironingItem = dressMover.ironningItemRoot.GetComponent<IroningItem>();
            iron.ironingItems[i] = ironingItem;
            ironingItem.iron = iron;
            binForIrroning.clothesInside[i] = clotheInstance;

            clotheInstance.transform.position = placeForClothes[i].transform.position;
            // Parenting the temporary object to the slot and zeroing its local position puts it
            // exactly at the slot, where the garment was just placed.
            tmpParent.transform.parent = placeForClothes[i].transform;
            tmpParent.transform.localPosition = Vector3.zero;

            ironingSceneStates.allClothesDressMovers[i] = clotheInstance.GetComponent<DressMover>();
            createdClothes.Add(clotheInstance);

            // Spawns are two seconds apart, so the fifth garment appears eight seconds after
            // Create.
            yield return new WaitForSeconds(2);
        }

        yield return null;

    }
}

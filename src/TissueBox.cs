/*
 * Keeps one fresh tissue waiting at the entry point and tracks every live tissue in woolObjects.
 * Each spawned tissue is wired to the shared nose and bin references and starts kinematic. Tissue
 * removes itself from the list when destroyed, which lets the box detect that the used tissues are
 * gone and trigger a single thank-you.
 */
using UnityEngine;
using System.Collections.Generic;

public class TissueBox : MonoBehaviour
{
    public GameObject noseObj;

    public RecycleBin recycleBinScr;
    public GameObject recycleBinCollider;
    public GameObject recycleBinDestroyer;

    public GameObject entry;
    public GameObject tissueObjectPrefab;
    GameObject tissueObject;
    Tissue sinkTissue;

    bool thanked;

    public List<GameObject> woolObjects = new List<GameObject>();

    void Start()
    {
        tissueObject = Instantiate(tissueObjectPrefab, entry.transform.position, entry.transform.rotation);
        sinkTissue = tissueObject.GetComponent<Tissue>();
        sinkTissue.tissueBox = this;
        sinkTissue.noseObj = noseObj;
        sinkTissue.recycleBin = recycleBinScr;
        sinkTissue.recycleBinCollider = recycleBinCollider;
        sinkTissue.recycleBinDestroyer = recycleBinDestroyer;
        tissueObject.GetComponent<Rigidbody2D>().isKinematic = true;

        woolObjects.Add(tissueObject);
    }

    void Update()
    {
        // Any move of the waiting tissue, such as being picked up, spawns a replacement at the
        // entry, so the list holds the waiting tissue plus any in use.
        if (tissueObject.transform.position != entry.transform.position)
        {
            tissueObject = Instantiate(tissueObjectPrefab, entry.transform.position, entry.transform.rotation);
            sinkTissue = tissueObject.GetComponent<Tissue>();
            sinkTissue.tissueBox = this;
            sinkTissue.noseObj = noseObj;
            sinkTissue.recycleBin = recycleBinScr;
            sinkTissue.recycleBinCollider = recycleBinCollider;
            sinkTissue.recycleBinDestroyer = recycleBinDestroyer;
            sinkTissue.GetComponent<Rigidbody2D>().isKinematic = true;
            woolObjects.Add(tissueObject);
        }

        // For example, with one waiting and one used tissue the count is 2; once the used one is
        // destroyed it drops to 1. The thank-you then fires a single time if the scene's nose flag
        // is set.
        if(woolObjects.Count <= 1 && !thanked && SinkSceneStates.instance.nose)
        {
            thanked = true;
            SinkSceneStates.instance.noTissue = true;
            CharacterAnimationManager.instance.MakeThank(0.2f, true);
        }
    }
}

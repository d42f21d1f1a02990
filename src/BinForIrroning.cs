using UnityEngine;

/// <summary>
/// The basket the garments wait in, one per slot of clothesInside. A finger on the basket takes out
/// the first garment still inside and carries it; released over the table it goes there to be
/// ironed, anywhere else it goes back into the basket. While garments wait, the basket bobs one of
/// them every timeToRemind seconds as a reminder.
/// </summary>
public class BinForIrroning : MonoBehaviour, TouchableInterface
{
    public GameObject[] clothesInside = new GameObject[5];
    public int howManyOutside;
    public GameObject table;
    public float timeToRemind = 5f;

    private DressMover carried;
    private float timerToRemind;
    private int nextToRemind;

    public void MouseOver(Vector3 InputPosition)
    {
    }

    public void MouseExit(Vector3 InputPosition)
    {
    }

    DressMover FirstInside(int from)
    {
        for (int i = 0; i < clothesInside.Length; i++)
        {
            GameObject clothe = clothesInside[(from + i) % clothesInside.Length];
            if (clothe != null && clothe.GetComponent<DressMover>().isInBin)
            {
                return clothe.GetComponent<DressMover>();
            }
        }
        return null;
    }

    void Update()
    {
        if (carried != null)
        {
            return;
        }
        timerToRemind += Time.deltaTime;
        if (timerToRemind >= timeToRemind)
        {
            timerToRemind = 0;
            DressMover waiting = FirstInside(nextToRemind);
            if (waiting != null)
            {
                waiting.SetPlayReminder();
                nextToRemind = (System.Array.IndexOf(clothesInside, waiting.gameObject) + 1) % clothesInside.Length;
            }
        }
    }

    public void MouseDown(Vector3 inputPosition)
    {
        carried = FirstInside(0);
        if (carried != null)
        {
            howManyOutside++;
            carried.OnPickupFromBin(inputPosition);
        }
    }

    public void MouseDrag(Vector3 inputPosition)
    {
        if (carried != null)
        {
            carried.PositionChange(inputPosition);
        }
    }

    public void MouseUp(Vector3 inputPosition)
    {
        if (carried == null)
        {
            return;
        }
        carried.positionOnLastMouseUp = carried.transform.position;
        Vector3 pointInWorldSpace = Camera.main.ScreenToWorldPoint(inputPosition);
        pointInWorldSpace.z = table.transform.position.z;
        if (table.GetComponent<Collider2D>().bounds.Contains(pointInWorldSpace))
        {
            carried.SetComeToTable();
        }
        else
        {
            howManyOutside--;
            carried.SetComeToBin();
        }
        carried = null;
        timerToRemind = 0;
    }
}

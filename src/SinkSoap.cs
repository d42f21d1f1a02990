/*
 * A soap that also shuts the sink tap when pressed.
 */
using UnityEngine;

public class SinkSoap : SoapCommon
{
    public override void MouseDown(UnityEngine.Vector3 inputPosition)
    {
        base.MouseDown(inputPosition);
        if (SinkTap.instance != null)
        {
            SinkTap.instance.Close();
        }
    }
}

/*
 * Renders this camera's view through a replacement shader picked by each object's RenderType tag.
 */
using UnityEngine;

public class ChangeRenderOrderForDyeChar : MonoBehaviour
{
    public Shader replacementShader;
    
    void Start()
    {
        GetComponent<Camera>().SetReplacementShader(replacementShader, "RenderType");
    }
    
}

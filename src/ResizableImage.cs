using UnityEngine;

/// <summary>
/// On the image preview: SetTomax fits the preview to the whole workbench.
/// </summary>
public class ResizableImage : MonoBehaviour
{
    public void SetTomax()
    {
        RectTransform rect = GetComponent<RectTransform>();
        rect.sizeDelta = Manager.myInstance.workbench.GetComponent<RectTransform>().sizeDelta;
        rect.localPosition = new Vector2(0, 0);
        Manager.myInstance.RedrawTexture(0, 0);
    }
}

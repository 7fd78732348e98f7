/*
 * Shows gaze progress as an image fill. When the circle-center option is on, it registers with the
 * focus manager, which sends it the highest filling every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusButtonLoadingBehaviour : MonoBehaviour
{

    private Image image;

    void Start()
    {

        if (Core.get_instance().display_circle_center)
        {
            this.image = this.gameObject.GetComponent<Image>();
            FocusDataManager.get_instance().loadings.Add(this.gameObject);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }


    public void OnFocus(float focus)
    {

        // The image stays null when the object was hidden in Start.
        if (this.image == null)
        {
            return;
        }

        this.image.fillAmount = focus;
    }
}

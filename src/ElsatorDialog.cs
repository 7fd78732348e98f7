/*
 * Confirm panel shown before a hotspot downloads. Its prefab is built hidden at the hotspot's u, v
 * and faces the main camera, and both buttons are wired through focus callbacks and button
 * instances. open stores the callbacks and fills in the download size. Yes calls
 * accept_career_network and then on_next, no calls on_cancel, and each closes the panel first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ElsatorDialog
{
    Vector3 position = Vector3.zero;

    GameObject opened;
    Action on_next;
    Action on_cancel;

    int total_size;

    Text text;

    public ElsatorDialog ()
    {
    }

    public ElsatorDialog (float u, float v, GameObject parent)
    {
        init (u, v, parent);
    }

    private void init (float u, float v, GameObject parent) {
        position = CardboardUtils.uv_to_spherical (400, u, v);
        create (position, parent);
    }

    public void open (CacheFileRequest request, Action on_next, Action on_cancel )
    {
        this.total_size = request.total;
        this.on_next = on_next;
        this.on_cancel = on_cancel;

        // When the panel is already visible, the callbacks are replaced but the text is left as it
        // is.
        if (opened != null && opened.activeSelf == false) {
            opened.SetActive (true);

            if (text != null) {
                // The first division is integer, so the remainder drops: 1,500,000 gives 1464,
                // then 1464 / 1024f is 1.43, shown as "1.4".
                text.text = ElsatorBranding.get_text(88).Replace("{{total_download_size}}", (this.total_size / 1024 / 1024f).ToString("0.0") );
            }
        }
    }

    private void close ()
    {
        if (opened != null) {
            opened.SetActive (false);

            Debug.Log (on_next);
        }
    }

    private void create (Vector3 position, GameObject parent)
    {
        GameObject prefab = Resources.Load ("Prefabs/StickDialog") as GameObject;
        opened = UnityEngine.Object.Instantiate (prefab, position, Quaternion.identity) as GameObject;
          
        opened.transform.SetParent (parent != null ? parent.transform : null);
        opened.transform.localPosition = position;
        opened.transform.LookAt (Camera.main.transform.position);

        text = opened.transform.FindChild ("Text").gameObject.GetComponent<Text> ();

        FocusButtonBehaviour behaviourNo = opened.transform.FindChild ("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour> ();
        if (behaviourNo != null) {
            behaviourNo.on_pressed_action = (GameObject go) => {
                on_no();
            };

            Button buttonNo = behaviourNo.gameObject.GetComponentInChildren<Button>();
            // Lets the button find this dialog, which then routes by the parent's name in
            // on_focus_button_pressed.
            buttonNo.gameObject.SetInstance<ElsatorDialog>(this);
        }

        FocusButtonBehaviour behaviourYes = opened.transform.FindChild ("ButtonYes").gameObject.GetComponent<FocusButtonBehaviour> ();
        if (behaviourYes != null) {
            behaviourYes.on_pressed_action = (GameObject go) => {
                on_yes ();
            };

            Button buttonYes = behaviourYes.gameObject.GetComponentInChildren<Button>();
            buttonYes.gameObject.SetInstance<ElsatorDialog>(this);
        }

        opened.SetActive (false);
    }

    public void on_focus_button_pressed (GameObject go)
    {
        // Both names are checked independently; any other name does nothing.
        if (go.transform.parent.name == "ButtonYes") {
            this.on_yes ();
        }

        if (go.transform.parent.name == "ButtonNo") {
            this.on_no ();
        }
    }

    void on_yes ()
    {
        Debug.Log ("yes");

        close ();

        // Runs on every yes, before on_next.
        Core.get_instance().cache_file_manager.accept_career_network();

        if (this.on_next != null) {
            on_next ();
        }
    }

    void on_no ()
    {
        Debug.Log ("no");

        close ();

        if (this.on_cancel != null) {
            on_cancel ();
        }
    }

    public void destroy ()
    {
        if (opened != null) {
            UnityEngine.Object.Destroy (opened);
            opened = null;
        }
    }
}

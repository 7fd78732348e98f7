/*
 * A 3D scene action that shows a focus button and, when pressed, dials phone_number or opens url
 * depending on method. create_link builds the button through FocusButtonUtil and wires focus
 * callbacks that size its collider and keep the FocusData. It also sets the label and icon and
 * tags the inner Button with this instance. on_press clears the stored focus filling before
 * acting, then calls the base handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorAction : ElsatorBase3d {

    public string type = "link";
    public float offset_x;
    public float offset_y;
    public float offset_x_view;
    public float offset_y_view;
    public float offset_x_ratio;
    public float offset_y_ratio = 50;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public string title = string.Empty;
    public string method = "phonecall";
    public string phone_number = string.Empty;
    public string url = string.Empty;
    public bool icon_streaming = false;

    public ElsatorAction() {
    }

    public override string get_class_name() {

        return "action";
    }

    /// <summary>
    /// Returns early once link_object exists, so repeated create calls do not build a second
    /// button.
    /// </summary>
    public override void create(GameObject parent = null) {
        if (link_object != null) {
            return;
        }

        base.create(parent);

    }

    public override GameObject create_link(Vector3 position, GameObject parent) {
        GameObject button = FocusButtonUtil.create_focus_button(position,
            delegate (GameObject target) {
                on_press();
            },
            ElsatorBranding.get_float(105, 2f),
            size,
            "Prefabs/FocusButtonElsatorAction"
            ,false
            , delegate (GameObject target, FocusData focus) {
                // The collider radius is half of size, e.g. size 80 gives 40. The FocusData is
                // kept so on_press can reset its filling.
                target.GetComponent<SphereCollider>().radius = size/2;
                local_focus = focus;
            }
            , delegate (GameObject target, FocusData focus) {
                target.GetComponent<SphereCollider>().radius = size/2;
                local_focus = focus;
            }, delegate (GameObject target, FocusData focus) {

                on_focus(target, focus);
            }, delegate (GameObject target, FocusData focus) {

                on_focus_off(target, focus);
            }, true, false);
        HotspotHolder holder = button.GetComponent<HotspotHolder>();


        holder.label.text = label;
        holder.label_shadow.text = label;

        icon_update(button);

        apply_parent(parent, button, position);
        Button click_button = button.GetComponentInChildren<Button>();
        // Stores this action on the clickable child, so code that holds that object can reach the
        // action.
        InstanceHolderExtension.SetInstance<ElsatorAction>(click_button.gameObject, this, false);
        

        return button;
    }

    private void apply_focus(GameObject button) {
        // Acts only when Core has a focus behaviour, and then expects the button to carry a
        // FocusButtonDependOnOtherBehaviour component.
        if (Core.get_instance().focus_behaviour != null) {
            FocusButtonDependOnOtherBehaviour focus = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
            focus.focus_behaviour = Core.get_instance().focus_behaviour;
        }
    }

    protected override void on_press() {
            if (local_focus != null) {
                local_focus.reset_filling();
            }

            if (method == "phonecall") {
                Application.OpenURL("tel://" + phone_number);
            }
            else if (method == "webopen") {
                Application.OpenURL(url);
            }

        base.on_press();
    }
}

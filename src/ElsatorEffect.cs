/*
 * An effect hotspot that plays audio0 on apply and, when a destination is set, reports that
 * destination's downloads instead of its own.
 */
using UnityEngine;

public class ElsatorEffect : ElsatorBase3d
{
    public override string get_class_name ()
    {
        return "input";
    }

	public virtual void apply ()
    {
        if (audio0 != null) {
            audio0.play_audio ();
        }
    }

    public override CacheFileRequest download_required ()
    {
        Debug.Log ("input: download_required() ");

        if (destination != null) {
            return destination.download_required ();
        } else {
            return base.download_required ();
        }
    }
}

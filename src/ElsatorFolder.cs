/*
 * A folder entry that keeps one reusable UI object and reports the downloads its attached file
 * needs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElsatorFolder : ElsatorBase {
  public bool active = false;

  public static ElsatorFolder active_folder = null;

  private ElsatorFolderUI ui_intance;

  public string parent = string.Empty;
  public string label = string.Empty;
  public string text = string.Empty;
  public int order = -1;

  public string file_thumbnail_path = string.Empty;
  public string file_contents_path = string.Empty;
  public string file_preview_path = string.Empty;
  public string file_name = string.Empty;
  public string file_safe_name = string.Empty;

  /// <summary>
  /// Creates the UI object only on first use but syncs it with this folder's fields on every call.
  /// </summary>
  public ElsatorFolderUI get_ui_instance(){
    if (ui_intance == null) {
      ui_intance = new ElsatorFolderUI ();
    }
    ui_intance.sync (this, false);
    return ui_intance;
  }

  /// <summary>
  /// Returns an empty request when no file is attached; otherwise merges the file into the request.
  /// </summary>
  public override CacheFileRequest download_required () {
    CacheFileRequest cfr_return = new CacheFileRequest ();
    if (file != null) {
      cfr_return.merge ( file, true );
    }
    return cfr_return;
  }
}

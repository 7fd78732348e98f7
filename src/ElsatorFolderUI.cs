/// <summary>
/// What a folder shows in a list: its label, text and thumbnail, taken again on every sync.
/// </summary>
public class ElsatorFolderUI {
  public string label = string.Empty;
  public string text = string.Empty;
  public string thumbnail_path = string.Empty;
  public bool dirty = false;

  public void sync(ElsatorFolder folder, bool dirty){
    label = folder.label;
    text = folder.text;
    thumbnail_path = folder.file_thumbnail_path;
    this.dirty = dirty;
  }
}

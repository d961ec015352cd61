/*
 * Settings popup actions for a code-project card: either delete the card's project files and the
 * card, or start renaming it, then close the enclosing Popup.
 */
using System.IO;
using UnityEngine;

public class CardSettings : SettingsCode {
    public void DeleteProject() {
        var card = (CardCode) holder;
        File.Delete(card.xml.path);
        File.Delete(card.xml.path + ".png");
        ProjectCodeController.RemovePath(card.xml.path);
        card.Destroy();
        
        GetComponentInParent<Popup>().DestroyThis();
    }

    public void RenameProject() {
        var card = (CardCode) holder;
        card.RenameProject();
        
        GetComponentInParent<Popup>().DestroyThis();
    }
}

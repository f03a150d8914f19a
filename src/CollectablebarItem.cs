/*
 * Shows one collectable type in a bar, as a sprite and its count, both set from outside through
 * the two setters.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectablebarItem : MonoBehaviour {

#region Exposed
    [SerializeField] private Image _itemImage;
    [SerializeField] private Text _countText;
#endregion

    public CollectablebarItem() {
    }

    public void SetImage(Sprite image) {
        _itemImage.sprite = image;
    }

    public void SetCount(ulong count) {
        _countText.text = count.ToString();
    }
}

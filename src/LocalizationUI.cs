/*
 * At Start, fills the Text or Image on the same object with the localized value for Key, read
 * through LocalizationManager. When the key has no value, a Text gets the literal "null", while an
 * Image keeps its current sprite and only logs a warning. For images, the value is a Resources
 * path to a texture that is wrapped in a new sprite.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 本地化ごとにキーとなる値を切り替えられるように必要な文字列
/// </summary>
[RequireComponent(typeof(MaskableGraphic))]
public class LocalizationUI : MonoBehaviour {
    public enum LocalizationUIType {
        Text,
        Image,
    }

    /// <summary>
    /// シーンごとに切り替えるキーとなる文字列
    /// </summary>
    public LocalizationUIType Type;
    public string Key;

    private Text text;
    private Image image;

    private void Start() {
        //文字/画像を切り替えていく
        string _str = LocalizationManager.Instance.GetValue(Key);
        if (Type == LocalizationUIType.Text) {
            //文字コンポーネント取得
            text = GetComponent<Text>();
            //データがなかったら"null"にする
            if (string.IsNullOrEmpty(_str)) {
                _str = "null";
                Debug.LogWarning("Localization's key not found!");
            }
            //文字列設定
            text.text = _str;
        }
        else {
            //イメージコンポーネント取得
            image = GetComponent<Image>();
            //データがなかったら中止する
            if (string.IsNullOrEmpty(_str)) {
                _str = "null";
                Debug.LogWarning("Localization's key not found!");
                return;
            }

            var texture = Resources.Load<Texture2D>(_str);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

            //图片资源切换
            image.sprite = sprite;
        }
    }
}

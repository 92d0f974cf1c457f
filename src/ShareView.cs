/*
 * Holds the UI elements of one share layout. For ChosenMovie, SetType swaps in the ten-drink video
 * message and label. SetUI writes, for example, "Area1 12.3<size=70> 秒</size>", using rich text to
 * draw the unit smaller.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShareView : MonoBehaviour
{
    public enum Type
    {
        Nomal,
        ChosenImage,
        ChosenMovie
    }

    public Type type;
    public Text titleText;
    public Text timeText;
    public Text messageText;
    public Text subMessageText;
    public Image labelImage;
    public RawImage shotImage;
    public Image movieIconImage;

    [SerializeField] Sprite label10;

    public void SetType(Type type)
    {
        this.type = type;
        if (type == Type.ChosenMovie)
        {
            messageText.text = "今回のプレイを友達に自慢しよう！\n動画シェアでドリンク１０本もらえる！！";
            labelImage.sprite = label10;
        }
    }

    public void SetUI(string areaName, string time)
    {
        timeText.text = areaName + " " + time + "<size=70> 秒</size>";
    }
}

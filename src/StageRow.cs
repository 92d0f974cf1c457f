/*
 * Fills one stage list row from data with the area name, stage number, mission name and a
 * thumbnail image. If data is null, the row is left as it was.
 */
using UnityEngine;

using UnityEngine.UI;
using System.IO;

public class StageRow : MonoBehaviour {
    public StageData data;
    public Text areaNameText;
    public Text numberText;
    public Text missionText;
    public Image image;
    public Button button;

    public void SetUI() {
        if (data != null) {
            // areaNum counts from 1, so area 1 reads index 0.
            AreaData area = GameData.appData.areas[data.areaNum - 1];
            areaNameText.text = area.name;
            numberText.text = data.number.ToString();
            missionText.text = Const.MISSION_NAMES[data.mission];
            // For area "X", stage 3, the file is "X_3.png". If no texture comes back, the previous
            // sprite stays.
            var texture = AppUtil.LoadTexture2D(area.name + "_" + data.number + ".png");
            if (texture != null) {
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                image.sprite = sprite;
            }
        }
    }
}

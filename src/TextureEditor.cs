using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextureEditor{
	
	/// <summary>
	/// Pixelates texture into square blocks, from the top row down. Each block takes the colour at
	/// its upper-left pixel and is painted right and down from there. Degree 0 or below just shows
	/// texture unchanged.
	/// </summary>
	public static IEnumerator Gradient(RawImage rawImage, Texture texture, int degree = 0, bool isDivide = true){
		if (degree > 0) {
			if (isDivide) {
				yield return new WaitForSeconds (0.5f);
			}

			// Block size is degree + 5, so degree 3 gives 8×8 blocks and the smallest is 6×6.
			degree += 5;
			Texture2D tex = (Texture2D)texture;
			Texture2D copyTex = new Texture2D(tex.width, tex.height);
			// Both textures must be readable Texture2D instances, because the casts throw
			// otherwise and pixel reads need read access.
			copyTex.SetPixels(((Texture2D)rawImage.texture).GetPixels());

			Color32 p = new Color32 ();
			//ここ速度に関わるので出きるだけ負荷を最小限にして
			//色を置く
			for (int h = copyTex.height - 1; h >= 0; h--) {
                for (int w = 0; w < copyTex.width; w++) {
                    p = tex.GetPixel (w, h);
                    for (int dx = 0; dx < degree; dx++) {
                        for (int dy = degree-1; dy >= 0; dy--) {
                            copyTex.SetPixel(w+dx, h-dy, p);
                        }
                    }
                    w += degree-1;
                }
                h -= degree-1;
                //途中経過を書くかどうか
                if (isDivide) {
                    // With isDivide, one row of blocks is shown per frame after the half-second
                    // wait. Without it, the result appears only once all rows are done.
                    copyTex.Apply();
                    rawImage.texture = copyTex;
                    yield return null;
                }
			}

            copyTex.Apply();
            rawImage.texture = copyTex;
		} else {
			rawImage.texture = texture;
		}

    	yield return null;
    }
}

/*
 * Defines a palette of named colours as static Color fields built from 0–255 RGB triples, and
 * converts between Color, integer and float arrays, hex strings and HTML colour strings. Every
 * field goes through the three-argument rgb, so each one is opaque with alpha 1. The fields are
 * not readonly, so assigning one changes that colour for every later reader.
 */
using UnityEngine;

public class MyColor{

	//main
	public static Color MainA = rgb(230, 0, 102);
	/// <summary>
	/// Integer channels are divided by 255, so MainB (99, 131, 174) becomes about (0.388, 0.514,
	/// 0.682) in Unity's 0–1 range.
	/// </summary>
	public static Color MainB = rgb(99, 131, 174);
	public static Color MainC = rgb(65, 104, 168);
	public static Color Movie = rgb(255, 97, 38);
	public static Color Area = rgb(144, 167, 198);

	/// <summary>
	/// The rest of the palette is grouped roughly by hue: whites and greys first, then reds and
	/// browns, pinks, yellows, greens, cyans and blues, and purples.
	/// </summary>
	public static Color White = rgb(255, 255, 255);
	public static Color Whitesmoke = rgb(245, 245, 245);
	public static Color Gainsboro = rgb(220, 220, 220);
	public static Color Lightgrey = rgb(211, 211, 211);
	public static Color Silver = rgb(192, 192, 192);
	public static Color Darkgray = rgb(169, 169, 169);
	public static Color Gray = rgb(128, 128, 128);
	public static Color Dimgray = rgb(105, 105, 105);
	/// <summary>
	/// Black is also the value that Code returns for a string it cannot parse.
	/// </summary>
	public static Color Black = rgb(0, 0, 0);
	public static Color Red = rgb(255, 0, 0);
	public static Color Orangered = rgb(255, 69, 0);
	public static Color Tomato = rgb(255, 99, 71);
	public static Color Coral = rgb(255, 127, 80);
	public static Color Salmon = rgb(250, 128, 114);
	public static Color Lightsalmon = rgb(255, 160, 122);
	public static Color Darksalmon = rgb(233, 150, 122);
	public static Color Peru = rgb(205, 133, 63);
	public static Color Saddlebrown = rgb(139, 69, 19);
	public static Color Sienna = rgb(160, 82, 45);
	public static Color Chocolate = rgb(210, 105, 30);
	public static Color Sandybrown = rgb(244, 164, 96);
	public static Color Darkred = rgb(139, 0, 0);
	public static Color Maroon = rgb(128, 0, 0);
	public static Color Brown = rgb(165, 42, 42);
	public static Color Firebrick = rgb(178, 34, 34);
	public static Color Crimson = rgb(188, 6, 12);
	public static Color Indianred = rgb(205, 92, 92);
	public static Color Lightcoral = rgb(240, 128, 128);
	public static Color Rosybrown = rgb(188, 143, 143);
	public static Color Palevioletred = rgb(219, 112, 147);
	public static Color Deeppink = rgb(255, 20, 147);
	public static Color Hotpink = rgb(255, 105, 180);
	public static Color Lightpink = rgb(255, 182, 193);
	public static Color Pink = rgb(255, 192, 203);
	public static Color Mistyrose = rgb(255, 228, 225);
	public static Color Linen = rgb(250, 240, 230);
	public static Color Seashell = rgb(255, 245, 238);
	public static Color Lavenderblush = rgb(255, 240, 245);
	public static Color Snow = rgb(255, 250, 250);
	public static Color Yellow = rgb(255, 255, 0);
	public static Color Gold = rgb(255, 215, 0);
	public static Color Orange = rgb(255, 165, 0);
	public static Color Darkorange = rgb(255, 140, 0);
	public static Color Goldenrod = rgb(218, 165, 32);
	public static Color Darkgoldenrod = rgb(184, 134, 11);
	public static Color Darkkhaki = rgb(189, 183, 107);
	public static Color Burlywood = rgb(222, 184, 135);
	public static Color Tan = rgb(210, 180, 140);
	public static Color Khaki = rgb(240, 230, 140);
	public static Color Peachpuff = rgb(255, 218, 185);
	public static Color Navajowhite = rgb(255, 222, 173);
	public static Color Palegoldenrod = rgb(238, 232, 170);
	public static Color Moccasin = rgb(255, 228, 181);
	public static Color Wheat = rgb(245, 222, 179);
	public static Color Bisque = rgb(255, 228, 196);
	public static Color Blanchedalmond = rgb(255, 235, 205);
	public static Color Papayawhip = rgb(255, 239, 213);
	public static Color Cornsilk = rgb(255, 248, 220);
	public static Color Lightyellow = rgb(255, 255, 224);
	public static Color Lightgoldenrodyellow = rgb(250, 250, 210);
	public static Color Lemonchiffon = rgb(255, 250, 205);
	public static Color Antiquewhite = rgb(250, 235, 215);
	public static Color Beige = rgb(245, 245, 220);
	public static Color Oldlace = rgb(253, 245, 230);
	public static Color Ivory = rgb(255, 255, 240);
	public static Color Floralwhite = rgb(255, 250, 240);
	public static Color Greenyellow = rgb(173, 255, 47);
	public static Color Yellowgreen = rgb(154, 205, 50);
	public static Color Olive = rgb(128, 128, 0);
	public static Color Darkolivegreen = rgb(85, 107, 47);
	public static Color Olivedrab = rgb(107, 142, 35);
	public static Color Chartreuse = rgb(127, 255, 0);
	public static Color Lawngreen = rgb(124, 252, 0);
	public static Color Lime = rgb(0, 255, 0);
	public static Color Limegreen = rgb(50, 205, 50);
	public static Color Forestgreen = rgb(34, 139, 34);
	public static Color Green = rgb(0, 128, 0);
	public static Color Darkgreen = rgb(0, 100, 0);
	public static Color Seagreen = rgb(46, 139, 87);
	public static Color Mediumseagreen = rgb(60, 179, 113);
	public static Color Darkseagreen = rgb(143, 188, 143);
	public static Color Lightgreen = rgb(144, 238, 144);
	public static Color Palegreen = rgb(152, 251, 152);
	public static Color Springgreen = rgb(0, 255, 127);
	public static Color Mediumspringgreen = rgb(0, 250, 154);
	public static Color Honeydew = rgb(240, 255, 240);
	public static Color Mintcream = rgb(245, 255, 250);
	public static Color Azure = rgb(240, 255, 255);
	public static Color Lightcyan = rgb(224, 255, 255);
	public static Color Aliceblue = rgb(240, 248, 255);
	/// <summary>
	/// Darkslategray leans toward green-blue at (47, 79, 79); the two fields after it keep the same
	/// dark base but lean toward blue and toward red.
	/// </summary>
	public static Color Darkslategray = rgb(47, 79, 79);
	//original
	public static Color Darkslatenavy = rgb(47, 47, 79);
	//original
	public static Color Darkslatered = rgb(147, 47, 47);
	public static Color Steelblue = rgb(70, 130, 180);
	public static Color Mediumaquamarine = rgb(102, 205, 170);
	public static Color Aquamarine = rgb(127, 255, 212);
	public static Color Mediumturquoise = rgb(72, 209, 204);
	public static Color Turquoise = rgb(64, 224, 208);
	public static Color Lightseagreen = rgb(32, 178, 170);
	public static Color Darkcyan = rgb(0, 139, 139);
	public static Color Teal = rgb(0, 128, 128);
	public static Color Cadetblue = rgb(95, 158, 160);
	public static Color Darkturquoise = rgb(0, 206, 209);
	public static Color Aqua = rgb(0, 255, 255);
	/// <summary>
	/// Cyan holds the same value as Aqua, so the two names can be used interchangeably.
	/// </summary>
	public static Color Cyan = rgb(0, 255, 255);
	public static Color Lightblue = rgb(173, 216, 230);
	public static Color Powderblue = rgb(176, 224, 230);
	public static Color Paleturquoise = rgb(175, 238, 238);
	public static Color Skyblue = rgb(135, 206, 235);
	public static Color Lightskyblue = rgb(135, 206, 250);
	public static Color Deepskyblue = rgb(0, 191, 255);
	public static Color Dodgerblue = rgb(30, 144, 255);
	public static Color Ghostwhite = rgb(248, 248, 255);
	public static Color Lavender = rgb(230, 230, 250);
	public static Color Lightsteelblue = rgb(176, 196, 222);
	public static Color Slategray = rgb(112, 128, 144);
	public static Color Lightslategray = rgb(119, 136, 153);
	public static Color Indigo = rgb(75, 0, 130);
	public static Color Darkslateblue = rgb(72, 61, 139);
	public static Color Midnightblue = rgb(25, 25, 112);
	public static Color Navy = rgb(0, 0, 128);
	public static Color Darkblue = rgb(0, 0, 139);
	public static Color Slateblue = rgb(106, 90, 205);
	public static Color Mediumslateblue = rgb(123, 104, 238);
	public static Color Cornflowerblue = rgb(100, 149, 237);
	public static Color Royalblue = rgb(65, 105, 225);
	public static Color Mediumblue = rgb(0, 0, 205);
	public static Color Blue = rgb(0, 0, 255);
	public static Color Thistle = rgb(216, 191, 216);
	public static Color Plum = rgb(221, 160, 221);
	public static Color Orchid = rgb(218, 112, 214);
	public static Color Violet = rgb(238, 130, 238);
	public static Color Fuchsia = rgb(255, 0, 255);
	/// <summary>
	/// Magenta and Fuchsia are equal in the same way.
	/// </summary>
	public static Color Magenta = rgb(255, 0, 255);
	public static Color Mediumpurple = rgb(147, 112, 219);
	public static Color Mediumorchid = rgb(186, 85, 211);
	public static Color Darkorchid = rgb(153, 50, 204);
	public static Color Blueviolet = rgb(138, 43, 226);
	public static Color Darkviolet = rgb(148, 0, 211);
	public static Color Purple = rgb(128, 0, 128);
	public static Color Darkmagenta = rgb(139, 0, 139);
	/// <summary>
	/// The two greys that follow, (50, 50, 50) and (75, 75, 75), fall between Black and Dimgray
	/// (105).
	/// </summary>
	public static Color Mediumvioletred = rgb(199, 21, 133);
	//original
	public static Color Midnightblack = rgb(50,50,50);
	//original
	public static Color Midnightgray = rgb(75,75,75);

	//rgb {red(0 ~ 255), green(0 ~ 255), blue(0 ~ 255)}
	public static Color rgb(int red, int green, int blue){
		// Each channel is divided by 255 without clamping, and Color keeps the floats as given, so
		// a red of 300 becomes about 1.176; alpha comes from the three-argument constructor and is
		// 1.
		return new Color(red / 255f, green / 255f, blue / 255f);
	}

	//int[]{red, green, blue}
	public static Color rgb(int[] colors){
		// Reads only the first three entries; a shorter array throws IndexOutOfRangeException, and
		// any extra entries are ignored.
		return MyColor.rgb(colors[0], colors[1], colors[2]);
	}

	//rgba {red(0 ~ 255), green(0 ~ 255), blue(0 ~ 255), alpha(0 ~ 255)}
	public static Color rgba(int red, int green, int blue, int alpha){
		// Uses the same scaling, with alpha added; rgba(0, 0, 0, 128) gives black at about 0.502
		// opacity.
		return new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
	}

	//int[]{red, green, blue, alpha}
	public static Color rgba(int[] colors){
		// Needs at least four entries, read in the order red, green, blue, alpha.
		return MyColor.rgba(colors[0], colors[1], colors[2], colors[3]);
	}

	//float[]{red, green, blue, alpha} 0f ~ 1f
	public static Color rgba(float[] colors){
		// Takes channels that are already in the 0–1 range, with no division by 255; the array
		// needs four entries.
		return new Color(colors[0], colors[1], colors[2], colors[3]);
	}

	//From RGB To Alpha (not press)
	public static Color Alpha(Color color, float alpha){
		// Keeps the RGB channels and replaces alpha, which here is a 0–1 float rather than the
		// 0–255 integer that rgba takes. Color is a struct, so the caller's value is not changed.
		return new Color(color.r, color.g, color.b, alpha);
	}

	//Get 16 Color
	public static string hexadecimal(Color color){
		int[] cs = MyColor.intArray(color);
		// Produces eight hex digits in RRGGBBAA order; for example, White gives #FFFFFFFF and
		// Black gives #000000FF.
		return "#" + cs[0].ToString("X2") + cs[1].ToString("X2")+ cs[2].ToString("X2")+ cs[3].ToString("X2");
	}

	//From Color To int[](red, green, blue, alpha)
	public static int[] intArray(Color color){
		// Scales each channel by 255 and truncates toward zero, so 0.5 maps to 127 rather than
		// 128.
		return new int[]{ (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), (int)(color.a * 255)};
	}

	//change the Color String To Color
	public static Color Code(string code){
		Color color;
		// Uses Unity's HTML colour parser, which accepts forms such as #RRGGBB and #RRGGBBAA as
		// well as some colour names.
		if(ColorUtility.TryParseHtmlString(code, out color)){
			return color;
		}else{
			// A string that fails to parse gives opaque black instead of an error, so a bad code
			// cannot be told apart from a real black.
			return MyColor.Black;
		}
	}
}

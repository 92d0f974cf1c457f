/*
 * Static tables of short Japanese trivia lines, one table per animal, each mapping an index from 0
 * to a line. WORDS maps an animal key such as "Dog" or "WhiteBear" to its table, so callers look
 * up the key first and then an index.
 */
using System.Collections.Generic;

public class MamechishikiConst
{
	/// <summary>
	/// Most tables hold indexes 0 to 2. HEDGEHOG holds only index 0, so asking it for index 1 or 2
	/// finds no entry.
	/// </summary>
	public static readonly Dictionary< int, string > DOG = new Dictionary< int, string >()
	{
		{ 0, "犬はつま先立ちをしている" },
		{ 1, "犬用のコンタクトがある" },
		{ 2, "イタリアのトリノでは犬を１日３回散歩させないといけない" }
	};

	public static readonly Dictionary< int, string > DOG_SHIBA = new Dictionary< int, string >()
	{
		{ 0, "犬のひげは特に何の機能も持っていない" },
		{ 1, "動体視力がいいので犬から見るとテレビはコマ送りに見える" },
		{ 2, "犬は赤色が見えない" }
	};

	public static readonly Dictionary< int, string > ELEPHANT = new Dictionary< int, string >()
	{
		{ 0, "ゾウの歯の本数は上下左右1本ずつの計4本だけ" },
		{ 1, "ゾウの鼻には骨がない。すべて筋肉でできている" },
		{ 2, "ほ乳類でジャンプすることができないのはゾウだけ" }	
	};

	public static readonly Dictionary< int, string > FLAMINGO = new Dictionary< int, string >()
	{
		{ 0, "フラミンゴの体の色は、餌となるプランクトンが赤いから" },
		{ 1, "片脚で立っているのは寒いから。交互に羽に入れて温めている" },
		{ 2, "生まれたてのヒナのくちばしはまっすぐ" }	
	};

	public static readonly Dictionary< int, string > GIRAFFE = new Dictionary< int, string >()
	{
		{ 0, "キリンが本気で走ると時速50kｍ" },
		{ 1, "キリンの一日の睡眠時間は約20分" },
		{ 2, "キリンの舌は非常に長くて、50cmほどある" }	
	};

	public static readonly Dictionary< int, string > HEDGEHOG = new Dictionary< int, string >()
	{
		{ 0, "ハリネズミはネズミじゃなくてモグラの仲間" }
	};

	public static readonly Dictionary< int, string > LION = new Dictionary< int, string >()
	{
		{ 0, "ライオンは狩りが下手で２０回に１回くらいしか成功しない" },
		{ 1, "食物繊維などの栄養は獲物である草食動物から間接的にとっている" },
		{ 2, "群れの新リーダーは元リーダーの子どもを殺してしまう" }	
	};

	public static readonly Dictionary< int, string > PANDA = new Dictionary< int, string >()
	{
		{ 0, "パンダには指が７本ある" },
		{ 1, "パンダは、一昔前までウマ扱いされていた" },
		{ 2, "笹ばかり食べてるイメージだが、肉も食べる" }	
	};

	public static readonly Dictionary< int, string > PENGUIN = new Dictionary< int, string >()
	{
		{ 0, "ジェンツーペンギンはプロポーズの際に小石を贈ります" },
		{ 1, "ノルウェーの騎士号と名誉連隊長の身分を持つペンギンがいる" },
		{ 2, "ペンギンは大昔、空を飛べた" }	
	};

	public static readonly Dictionary< int, string > PIG = new Dictionary< int, string >()
	{
		{ 0, "豚の体脂肪率は14％" },
		{ 1, "映画「ベイブ」には48頭の子豚が使われた" },
		{ 2, "豚に真珠はキリストの言葉である" }	
	};

	public static readonly Dictionary< int, string > ROOSTER = new Dictionary< int, string >()
	{
		{ 0, "眼球が動かないため、首を前後左右に振る動きで周りを見ている" },
		{ 1, "羽毛で覆われ皮膚呼吸ができないので、トサカから熱を放出している" },
		{ 2, "年間を通して約300個の卵を産むとされている" }	
	};

	public static readonly Dictionary< int, string > WHITE_BEAR = new Dictionary< int, string >()
	{
		{ 0, "ホッキョクグマの体毛は白ではなく透明。肌は黒" },
		{ 1, "透明の毛は足の裏のにくきゅうにまで生えている" },
		{ 2, "狩りをする時は手で鼻を隠しながら獲物に近づく" }	
	};

	/// <summary>
	/// Static field initializers run in textual order, so the tables above are already built when
	/// WORDS is filled. WORDS holds the same dictionary instances, and readonly fixes only the
	/// references. Keys use the default case-sensitive string comparison, and an unknown key has no
	/// entry.
	/// </summary>
	public static readonly Dictionary< string, Dictionary< int, string > > WORDS = new Dictionary< string, Dictionary< int, string > >()
	{
		{ "Dog", DOG },
		{ "DogShiba", DOG_SHIBA },
		{ "Elephant", ELEPHANT },
		{ "Flamingo", FLAMINGO },
		{ "Giraffe", GIRAFFE },
		{ "Hedgehog", HEDGEHOG },
		{ "Lion", LION },
		{ "Panda", PANDA },
		{ "Penguin", PENGUIN },
		{ "Pig", PIG },
		{ "Rooster", ROOSTER },
		{ "WhiteBear", WHITE_BEAR }
	};
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Scene change with a fade-out: the full-screen image fades in, then the scene loads.
/// </summary>
public class SceneFade : Singleton<SceneFade> {
    [SerializeField]
    private Image fadeImage;

    public void LoadLevel(string name, float fadeTime) {
        fadeImage.DOFade(1f, fadeTime).OnComplete(() => SceneManager.LoadScene(name));
    }
}

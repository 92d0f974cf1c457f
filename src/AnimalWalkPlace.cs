/*
 * Runs an endless parade. On start it finds every object tagged Charactor or Ball, switches off
 * their gravity, and each frame subtracts transform.right times deltaTime from their local
 * position. Any object that passes z = -moveZ wraps to z = +moveZ. Animals get a walk animation
 * through an Animator integer; balls also bob through a DOTween yoyo loop and spin about x. Both
 * coroutines loop forever and stop only when the object is disabled or destroyed.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimalWalkPlace : MonoBehaviour {

    private GameObject[] charactorObjs = null;
    private GameObject[] ballObjs = null;

    // Zの最大幅
    private float moveZ = 12.5f;

    void Start() {
        StartCoroutine(MoveAnimals());
        StartCoroutine(MoveBalls());
    }

    /// <summary>
    /// 動物Objectをアニメさせながら移動させます
    /// </summary>
    private IEnumerator MoveAnimals() {

        // 動物Obj取得
        charactorObjs = GameObject.FindGameObjectsWithTag("Charactor");

        // 重力を切り、アニメーションを走らせる
        foreach (GameObject obj in charactorObjs) {

            // アニメ開始
            Animator animator = obj.GetComponentInChildren<Animator>();
            // Every Charactor-tagged object needs an Animator on itself or a child, and a
            // Rigidbody, or this loop throws.
            animator.SetInteger("change", 1);

            // 重力制限
            obj.GetComponent<Rigidbody>().useGravity = false;
        }

        // 落下させない
        yield return new WaitForSeconds(0.3f);

        while (true) {

            // 動物Obj回分
            foreach (GameObject obj in charactorObjs) {

                // 移動
                Vector3 movePos = obj.transform.localPosition - obj.transform.right * Time.deltaTime;

                // 奥に行ったら超えた分を手前へ持って行く
                if (movePos.z < -moveZ) {
                    // Only z is reset, and to exactly moveZ: z = -12.52 becomes 12.5, so the
                    // overshoot is dropped; x and y are kept.
                    movePos = new Vector3(movePos.x, movePos.y, moveZ);
                }

                // 移動位置反映
                obj.transform.localPosition = movePos;
            }

            // Resumes once per rendered frame, so the deltaTime-scaled step moves each object
            // about one unit per second.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// ボールObjectをアニメさせながら移動させます
    /// </summary>
    private IEnumerator MoveBalls() {

        // Unlike the animals, balls keep gravity during the 0.3 s wait, since it is switched off
        // only afterwards.
        ballObjs = GameObject.FindGameObjectsWithTag("Ball");

        // 落下させない
        yield return new WaitForSeconds(0.3f);

        foreach (GameObject obj in ballObjs) {

            // 重力制限
            obj.GetComponent<Rigidbody>().useGravity = false;

            // アニメを設定
            obj.transform.DOLocalMoveY(5.5f, 0.5f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.OutCubic);
        }

        while (true) {

            // ボールObj回分
            foreach (GameObject obj in ballObjs) {

                // 移動
                Vector3 movePos = obj.transform.localPosition - obj.transform.right * Time.deltaTime;

                // 奥に行ったら超えた分を手前へ持って行く
                if (movePos.z < -moveZ) {
                    movePos = new Vector3(movePos.x, movePos.y, moveZ);
                }

                // 移動位置反映
                obj.transform.localPosition = movePos;

                // A fixed 1.5 degrees per frame, so the spin speed follows the frame rate while
                // the movement does not.
                obj.transform.Rotate(Vector3.right * 1.5f);
            }

            yield return new WaitForEndOfFrame();
        }
    }
}

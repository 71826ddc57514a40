/*
 * Plays a pooled explosion animation with a sound, then returns itself to its parent's pool after
 * 0.7 seconds.
 */
using System.Collections;
using UnityEngine;

public class Explosion : MonoBehaviour {
    public tk2dSpriteAnimator SpriteAnimator;
    // Use this for initialization
    void Start () {
        // Caches the animator on the first child, which Enable needs.
        SpriteAnimator = transform.GetChild(0).GetComponent<tk2dSpriteAnimator>();
    }
	
   public void Enable()
    {
        SpriteAnimator.StopAndResetFrame();
        SpriteAnimator.Play();
        StartCoroutine("Delay");

        GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_Explosion);
    }

    private IEnumerator Delay()
    {
        yield return new WaitForSeconds(0.7f);
        transform.parent.GetComponent<GameObjectPool>().Put(gameObject);
    }
}

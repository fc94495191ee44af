/*
 * Animates a loading image. Start runs a coroutine that fills the image completely and then
 * rotates it about z every frame without end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace SolneDex.Bubble
{
    public class SimpleLoadingProgress : MonoBehaviour
    {
        [SerializeField]
        Image _loadingImage;
        [SerializeField]
        float _delay = 0.3f;
        /// <summary>
        /// Degrees per second added to the z rotation; the default -360 makes one full turn per
        /// second, and the sign sets the direction.
        /// </summary>
        [SerializeField]
        float _speed = -360;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(_LoadingAnim2());
        }

        // Update is called once per frame
        void Update()
        {

        }

        IEnumerator _LoadingAnim2()
        {
            _loadingImage.fillClockwise = false;
            _loadingImage.fillAmount = 1;

            float speed = _speed;
            while (true)
            {
                Vector3 angles = _loadingImage.rectTransform.eulerAngles;
                // Scaling by Time.deltaTime keeps the turn rate the same at any frame rate.
                angles.z += Time.deltaTime*speed;
                _loadingImage.rectTransform.eulerAngles = angles;
                yield return null;
            }
        }

        /// <summary>
        /// Fills the image in 12 steps of 1/12, waiting _delay seconds after each, then empties it
        /// in 12 steps and repeats; with the 0.3 s default one cycle takes 7.2 s.
        /// </summary>
        IEnumerator _LoadingAnim()
        {
            float delay = _delay;
            var deltaPart = 1f / 12f;
            while (true)
            {
                _loadingImage.fillClockwise = true;
                for (int i = 1; i <= 12; i++)
                {
                    
                    var percent = i * deltaPart;
                    _loadingImage.fillAmount = percent;
                    yield return new WaitForSeconds(delay);
                }

                _loadingImage.fillClockwise = false;

                for (int i = 1; i <= 12; i++)
                {
                    var percent = 1f - i * deltaPart;
                    _loadingImage.fillAmount = percent;
                    yield return new WaitForSeconds(delay);
                }
            }
        }
    }
}

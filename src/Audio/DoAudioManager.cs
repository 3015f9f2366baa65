using UnityEngine;

namespace Audio
{
    public class DoAudioManager : MonoBehaviour
    {
        [SerializeField]
        private AudioSource aoudioSource;


        //音を鳴らす
        public void PlayAudio(AudioClip clip)
        {
            // PlayOneShot layers the clip over any sound already playing instead of cutting it
            // off.
            aoudioSource.PlayOneShot(clip);
        }

        // Start is called before the first frame update
        void Start()
        {

        }
    }
}

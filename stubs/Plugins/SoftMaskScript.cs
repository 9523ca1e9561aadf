// Stand-in for RandomchaosLtd.SAUIM.SoftMaskScript, the soft alpha UI mask plug-in: holds its CutOff, masks nothing.
using UnityEngine;

namespace RandomchaosLtd.SAUIM
{
    public class SoftMaskScript : MonoBehaviour
    {
        public float CutOff;
    }
}

/*
 * Every frame, both in play mode and, through ExecuteInEditMode, in the editor, copies each
 * entry's gradient into the color-over-lifetime module of each listed particle system.
 */
using UnityEngine;

[ExecuteInEditMode]
public class particleColorChanger : MonoBehaviour
{

    [System.Serializable]
    public class colorChange
    {
        public string Name;
        public ParticleSystem[] colored_ParticleSystem;
        public Gradient customer_Gradient;
    }
    public colorChange[] colorChangeList;






    private void Update()
    {
        for (int i = 0; i < colorChangeList.Length; i++)
        {
            for (int a = 0; a < colorChangeList[i].colored_ParticleSystem.Length; a++)
            {
                // The module is a struct, but assigning through it changes the particle system
                // itself.
                ParticleSystem.ColorOverLifetimeModule colorModule = colorChangeList[i].colored_ParticleSystem[a].colorOverLifetime;
                colorModule.color = colorChangeList[i].customer_Gradient;
            }

        }
    }
}

/*
 * Places particle lights around the edges of the view in an alternating pattern, and can show,
 * blink, hide or reset them. On the first GenerateLight, positions are worked out from the screen
 * aspect ratio. Lights are then taken in order from the two serialized pools and laid out
 * clockwise: along the top left to right, down the right side, along the bottom right to left, and
 * up the left side, one side per frame. Later calls only reactivate the saved lightList, one light
 * per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DobbleSkillGambleLightCtrl : MonoBehaviour
{
    #region Common Params
        /// <summary>
        /// Half the view height in world units; the half width is derived from it through the
        /// screen aspect ratio.
        /// </summary>
        private const float height_size = 9.6f;
        private const float margin = 0.5f;
    #endregion
    #region Audio Manager
    #endregion
    #region Button Action Manager
    #endregion
    #region Popup Controller
    #endregion
    #region UI Manager
        #region Common Params 1
                [SerializeField] private Vector2 offset = new Vector2(1.4f, 1.4f);
                private List<GameObject> lightList = new List<GameObject>();
            #region Light1 Manager
                /// <summary>
                /// The pool counters only grow, so each list must hold at least as many lights as
                /// its share of the full border; any shortfall throws on indexing.
                /// </summary>
                public List<GameObject> gambleLight1_list; 
                int light1_counter = 0;
            #endregion
            #region Light2 Manager
                public List<GameObject> gambleLight2_list;
                int light2_counter = 0;
            #endregion
                private float horizontalNum;
                private float width_size;
                private float width_pos;
                private float height_pos;
        #endregion
        #region General Funtions

            public void GenerateLight()
            {
                // A non-empty lightList means positions were already made, so only reactivation is
                // needed.
                if (lightList.Count > 0)
                {
                    StartCoroutine(SetTheLightsActive());
                }
                else
                {
                    CalculateWidth();
                    StartCoroutine(GenerateLights());
                }
            }

            /// <summary>
            /// For 1920x1080: ratio 1.778, width_size 17.07, width_pos 16.57 and height_pos 9.1.
            /// Then horizontalNum = round(33.13 / 1.4) = 24, which is even, so it drops to 23, and
            /// offset.x becomes 33.13 / 24 = 1.38.
            /// </summary>
            private void CalculateWidth()
            {
                float ratio = (float)Screen.width / (float)Screen.height;
                width_size = height_size * ratio;
                width_pos = width_size - margin;
                height_pos = height_size - margin;

                horizontalNum = Mathf.Round(width_pos * 2 / offset.x);
                // The count is kept odd, so the top and bottom rows start and end on lights from
                // the same pool.
                horizontalNum = (horizontalNum - 1) % 2 == 1.0f ? horizontalNum - 1 : horizontalNum;
                // Spreads horizontalNum lights evenly with equal gaps at both ends: the width is
                // split into horizontalNum + 1 steps.
                offset.x = (width_pos * 2) / (horizontalNum + 1);
            }

            private IEnumerator GenerateLights()
            {
                int verticalNumCount = 0;
                int horizontalNumCount = 0;

                //first bar
                while (horizontalNumCount < horizontalNum)
                {
                    GameObject go = horizontalNumCount % 2 == 0 ? gambleLight1_list[light1_counter++] : gambleLight2_list[light2_counter++];
                    go.transform.localPosition = new Vector3((horizontalNumCount + 1) * offset.x - width_pos, height_pos, 0);
                    go.SetActive(true);
                    lightList.Add(go);
                    horizontalNumCount++;
                }
                yield return null;

                // offset.y is not adjusted. With the default 1.4 the test c * 1.4 + 1 < 19.2
                // passes for c = 0 to 12, giving 13 lights from y = 9.1 down to -7.7.
                while ((verticalNumCount * offset.y + 1) < 2 * height_size)
                {
                    GameObject go = verticalNumCount % 2 == 0 ? gambleLight1_list[light1_counter++] : gambleLight2_list[light2_counter++];
                    go.transform.localPosition = new Vector3(width_pos, -(verticalNumCount * offset.y - height_pos), 0);
                    go.SetActive(true);
                    lightList.Add(go);
                    verticalNumCount++;
                }
                yield return null;

                horizontalNumCount = 0;
                while (horizontalNumCount < horizontalNum)
                {
                    // The bottom row starts from the second pool, so the alternation continues
                    // around the corner.
                    GameObject go = horizontalNumCount % 2 == 0 ? gambleLight2_list[light2_counter++] : gambleLight1_list[light1_counter++];
                    go.transform.localPosition = new Vector3(-((horizontalNumCount + 1) * offset.x - width_pos), -height_pos, 0);
                    go.SetActive(true);
                    lightList.Add(go);
                    horizontalNumCount++;
                }
                yield return null;

                verticalNumCount = 0;
                while (verticalNumCount * offset.y + 1 < 2 * height_size)
                {
                    GameObject go = verticalNumCount % 2 == 0 ? gambleLight1_list[light1_counter++] : gambleLight2_list[light2_counter++];
                    go.transform.localPosition = new Vector3(-width_pos, verticalNumCount * offset.y - height_pos, 0);
                    go.SetActive(true);
                    lightList.Add(go);
                    verticalNumCount++;
                }
                yield return null;
            }

            /// <summary>
            /// Waits one frame after each light, so the border lights up in sequence in the same
            /// order it was built.
            /// </summary>
            private IEnumerator SetTheLightsActive()
            {
                int i = 0;
                while (i < lightList.Count)
                {
                    lightList[i].gameObject.SetActive(true);
                    yield return null;
                    i++;
                }
            }


        /// <summary>
        /// Stops any reveal still running, hides the lights, and resets particle settings on both
        /// whole pools. The two pools get start delays of 0 and 0.3, so neighbouring lights flash
        /// out of step again after a Blink.
        /// </summary>
        public void DestroyLight()
        {
            StopAllCoroutines();

            for (int i = 0; i < lightList.Count; i++)
            {
                lightList[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < gambleLight1_list.Count; i++)
            {
                ParticleSystem ps = gambleLight1_list[i].GetComponent<ParticleSystem>();
                ps.startDelay = 0.0f;
                ps.startLifetime = 0.3f;
                ps.emissionRate = 2;
            }
            for (int i = 0; i < gambleLight2_list.Count; i++)
            {
                ParticleSystem ps = gambleLight2_list[i].GetComponent<ParticleSystem>();
                ps.startDelay = 0.3f;
                ps.startLifetime = 0.3f;
                ps.emissionRate = 2;
            }
        }

        /// <summary>
        /// All lights get zero delay, shorter lifetimes and a higher emission rate, so they flicker
        /// in step until DestroyLight resets them.
        /// </summary>
        public void Blink()
        {
            for (int i = 0; i < lightList.Count; i++)
            {
                ParticleSystem ps = lightList[i].GetComponent<ParticleSystem>();
                ps.startDelay = 0.0f;
                ps.startLifetime = 0.1f;
                ps.emissionRate = 5;
            }
        }

        /// <summary>
        /// Only hides the lights and keeps their particle settings, unlike DestroyLight.
        /// </summary>
        public void Vanish()
        {
            for (int i = 0; i < lightList.Count; i++)
            {
                lightList[i].gameObject.SetActive(false);
            }
        }

        #endregion
        #region Interactive Funtions
        #endregion

    #endregion
    #region True Behaviour
    #endregion
}

/*
 * Manages the ice that covers a frozen card. Awake records the card ice scale and three smoke
 * shape radii, and SetSize scales them up. AddLine scatters randomly sized and rotated crack lines
 * with debris under the same parent. Disappear restores the recorded sizes and destroys every
 * spawned line. AddDebris spawns a short-lived burst at the opposing card that removes itself.
 * Because Disappear resets from values read in Awake, Awake must run before the first SetSize.
 */
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillFrozenTimeCardIceCtrl : MonoBehaviour
{
    [SerializeField]
    private GameObject _cardIce;

    [SerializeField]
    private ParticleSystem _smokeBurst;

    [SerializeField]
    private ParticleSystem _smoke;

    [SerializeField]
    private ParticleSystem _smokePoint;

    [SerializeField]
    private GameObject _iceLine;
    [SerializeField]
    private GameObject _iceLineDebris;

    [SerializeField]
    private GameObject _iceDebris;


    /// <summary>
    /// Holds every object spawned by AddLine so Disappear can destroy them; AddDebris objects are
    /// never added here.
    /// </summary>
    private List<GameObject> iceCtrls;

    [SerializeField]
    private float size_min = 1;

    [SerializeField]
    private float size_max = 2.4f;

    [SerializeField]
    private float pos_max = 2.1f;

    private float origin_x;
    private float origin_y;
    private float origin_shape_1;
    private float origin_shape_2;
    private float origin_shape_3;

    private void Awake()
    {
        iceCtrls = new List<GameObject>(10);

        // These are the baselines for Disappear. SetSize multiplies the current values, so two
        // calls with 2 give four times the original, and only these recorded values undo that.
        origin_x = _cardIce.transform.localScale.x;
        origin_y = _cardIce.transform.localScale.y;
        origin_shape_1 = _smokeBurst.shape.radius;
        origin_shape_2 = _smoke.shape.radius;
        origin_shape_3 = _smokePoint.shape.radius;
    }


    public void SetSize(float scale)
    {
        var new_x = _cardIce.transform.localScale.x * scale;
        var new_y = _cardIce.transform.localScale.y * scale;

        _cardIce.transform.localScale = new Vector3(new_x, new_y, 1);

        // shape returns a module struct that writes through to the particle system, so setting
        // radius on the local copy changes the system itself.
        var _smokeBurstShape = _smokeBurst.shape;
        _smokeBurstShape.radius *= scale;

        var _smokeShape = _smoke.shape;
        _smokeShape.radius *= scale;

        var _smokePointShape = _smokePoint.shape;
        _smokePointShape.radius *= scale;
    }

    public void Disappear()
    {
        var new_x = origin_x;
        var new_y = origin_y;
        _cardIce.transform.localScale = new Vector3(new_x, new_y, 1);

        var _smokeBurstShape = _smokeBurst.shape;
        _smokeBurstShape.radius = origin_shape_1;

        var _smokeShape = _smoke.shape;
        _smokeShape.radius = origin_shape_2;

        var _smokePointShape = _smokePoint.shape;
        _smokePointShape.radius = origin_shape_3;

        // Destroy takes effect at the end of the frame. The list is then cleared so a later
        // Disappear does not revisit the same objects.
        for (int i = 0; i < iceCtrls.Count; i++)
            GameObject.Destroy(iceCtrls[i]);
        iceCtrls.Clear();
    }

    public void AddLine(Symbol symbol, float scale)
    {
        var _iceLine_clone = GameObject.Instantiate(_iceLine);
        _iceLine_clone.transform.SetParent(this.transform.parent);

        // Float Random.Range includes both ends, so each axis gets a scale from size_min to
        // size_max.
        var scale_x = UnityEngine.Random.Range(size_min, size_max);
        var scale_y = UnityEngine.Random.Range(size_min, size_max);
        _iceLine_clone.transform.localScale = new Vector3(scale_x * scale, scale_y * scale, 1);

        // Larger lines stay nearer the centre: only scale_x sets the spread, which falls from
        // pos_max at size_min to 0 at size_max. With the defaults and scale_x 1.7, (1.7 - 1) / 1.4
        // = 0.5, so the offset is 1.05 times scale.
        var pos_offset = Mathf.Lerp(pos_max, 0, (scale_x - size_min) / (size_max - size_min)) * scale;
        var pos_x = UnityEngine.Random.Range(-pos_offset, pos_offset);
        var pos_y = UnityEngine.Random.Range(-pos_offset, pos_offset);
        _iceLine_clone.transform.localPosition = new Vector3(pos_x, pos_y, 0);

        _iceLine_clone.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));

        var _iceLineDebris_clone = GameObject.Instantiate(_iceLineDebris);
        // The debris shares the line's position but keeps its own prefab scale and rotation.
        _iceLineDebris_clone.transform.SetParent(this.transform.parent);
        _iceLineDebris_clone.transform.localPosition = new Vector3(pos_x, pos_y, 0);

        this.iceCtrls.Add(_iceLine_clone);
        this.iceCtrls.Add(_iceLineDebris_clone);
    }

    public void AddDebris(DobbleSkillBuffParasFrozenTime _buffParas)
    {
        if (_buffParas == null)
            return;

        var iceDebris_clone = GameObject.Instantiate(_iceDebris);
        iceDebris_clone.transform.SetParent(this.transform.parent);
        // The world position is copied, so the debris appears over the opposing card whatever the
        // parent's transform is.
        iceDebris_clone.transform.position = _buffParas.oppoCard.transform.position;

        // The debris destroys itself after 2 seconds, independent of Disappear.
        GameObject.Destroy(iceDebris_clone, 2);
    }
}

/*
 * Replaces up to _addComboNum symbols in symbolListA with new symbols that share one ID. CastBuff
 * starts FakeCastVfx. If the board is busy and the caster is the player, flying effects launch at
 * once toward preset positions; the buff then waits for idle. ActivityAddComboSkill builds hidden
 * replacements paired by index with the old symbols. AddComboVFX then re-targets the early
 * effects, or NewSymbolAddComboSkillVFX spawns fresh ones. Both start NewSymbolAddComboSkill,
 * which reveals each new symbol, destroys its old one, and schedules DelayDestroyVFXList to clear
 * the leftover effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillAddComboBuff : DobbleSkillBuff
{
    /// <summary>
    /// Flight time of one effect in seconds. NewSymbolAddComboSkill waits this long so each reveal
    /// lines up with an arrival.
    /// </summary>
    const float fly_vfx_move_time = 0.3f;
    /// <summary>
    /// Lifetime in seconds given to timed Destroy calls on spawned effects.
    /// </summary>
    const float destroy_time = 1f;
    /// <summary>
    /// Gap in seconds between successive symbols in each staggered loop.
    /// </summary>
    const float wait_duration = 0.1f;

    /// <summary>
    /// Distance by which Bezier control points are pushed off the start and end points.
    /// </summary>
    const float move_ease_control_offset = 1.5f;

    int _addComboNum;
    /// <summary>
    /// Taken from the last entry of the available list in ActivityAddComboSkill and used for every
    /// new symbol.
    /// </summary>
    int _addSymbolID;

    ParticleSystem vfx1_resource;
    ParticleSystem vfx2_resource;

    DobbleSkillBuffParasAddCombo _buffParas;
    /// <summary>
    /// _newSymbols[i] replaces _oldSymbols[i]; both lists must stay index-aligned until
    /// NewSymbolAddComboSkill finishes.
    /// </summary>
    List<Symbol> _oldSymbols = new List<Symbol>();
    List<GameObject> _newSymbols = new List<GameObject>();

    /// <summary>
    /// Effects spawned after the board settles, plus blink effects; DestroyBuffEffect destroys any
    /// still listed.
    /// </summary>
    List<GameObject> buffVFXList = new List<GameObject>();

    /// <summary>
    /// Early flying effects from StartVfx that AddComboVFX reuses.
    /// </summary>
    List<GameObject> vfxList = new List<GameObject>();
    public override void InitDobbleSkillBuff(DobbleInBattle dobbleInBattle, DobbleSkill dobbleSkill)
    {
        base.InitDobbleSkillBuff(dobbleInBattle, dobbleSkill);
        _addComboNum = System.Convert.ToInt32(dobbleSkill.SkillProperty.powerParameters[0]);
        vfx1_resource = dobbleInBattle.addComboVFX1;
        vfx2_resource = dobbleInBattle.addComboVFX2;
        CardController cardController = BattleManager.Instance.cardController;
    }

    public override void SetBuffParas(DobbleSkillBuffParas buffParas)
    {
        _buffParas = buffParas as DobbleSkillBuffParasAddCombo;
    }

    public override void CastBuff()
    {
        base.CastBuff();
        // Cleared so AddComboVFX matches only the effects launched by this cast.
        vfxList.Clear();
        StartCoroutine(FakeCastVfx());

    }

    public override void DestroyBuffEffect()
    {
        base.DestroyBuffEffect();
        StopAllCoroutines();
        _oldSymbols.Clear();
        _newSymbols.Clear();

        foreach(var buffVFX in buffVFXList)
        {
            Destroy(buffVFX);
        }
        buffVFXList.Clear();

        _buffParas = null;
    }

    IEnumerator FakeCastVfx()
    {
        bool didfake = false;
        // Early effects only launch on the player side while the board is busy; an idle board or
        // an AI cast takes the later path.
        if (!BattleManager.Instance.cardStateController.CheckIdle() && !_buffParas.isAi)
        {
           StartVfx();
           didfake = true;
        }

        while (!BattleManager.Instance.cardStateController.CheckIdle())
        {
            yield return null;
        }

        ActivityAddComboSkill(didfake);
    }

    void StartVfx()
    {
        GameObject vfxGO = null;
        var list = BattleManager.Instance.PosListA;

        // Limited by both the combo count and the number of preset positions.
        var max = Mathf.Min(_addComboNum, list.Count);
        Vector3 flyPos, symbolPos;
        for (var i = 0; i < max; i++)
        {
            vfxGO = GameObject.Instantiate(vfx1_resource.gameObject);
            vfxGO.transform.SetParent(dobbleInBattle.transform);
            vfxGO.transform.localScale = Vector3.one;
            vfxGO.transform.position = _buffParas.dobbleChracterPosition;

            // Even indices bend upward from the character and odd ones sideways, so neighbouring
            // effects take different arcs. Example: character at (0,0) gives (0,1.5) for i=0 and
            // (1.5,0) for i=1.
            flyPos = i % 2 == 0 ? new Vector3(_buffParas.dobbleChracterPosition.x, _buffParas.dobbleChracterPosition.y + move_ease_control_offset, 0f) : new Vector3(_buffParas.dobbleChracterPosition.x + move_ease_control_offset, _buffParas.dobbleChracterPosition.y, 0f);

            // The control point near the target sits 1.5 to its left for even i and 1.5 below it
            // for odd i.
            symbolPos = i % 2 == 0 ? new Vector3(list[i].x - move_ease_control_offset, list[i].y, list[i].z) : new Vector3(list[i].x, list[i].y - move_ease_control_offset, list[i].z);
            LTBezierPath ltPath = new LTBezierPath(new[] { vfxGO.transform.position, symbolPos, flyPos, list[i] });

            LeanTween.move(vfxGO, ltPath, fly_vfx_move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
            vfxList.Add(vfxGO);
        }

    }

    void ActivityAddComboSkill(bool didFake)
    {
        dobbleSkill.ToggleCurrentSkills(true, _buffParas);
        dobbleSkill.PRIMITIVE_ENTER_EFFECT();

        var cardController = BattleManager.Instance.cardController;

        _newSymbols.Clear();
        _oldSymbols.Clear();

        // The IDs of the matched symbols go to GetAddComboList to pick the candidates.
        var ids = new int[_buffParas.matchedList.Count];

        for(var i = 0; i < ids.Length; i++)
        {
            ids[i] = _buffParas.matchedList[i].symbolID;
        }

        var avilableSymbols = SymbolCalculateUtilNew.Instance.GetAddComboList(_buffParas.symbolListA, ids, ESymbolUtilOrder.ASCENDING);
        // Reading the last entry requires a non-empty candidate list.
        _addSymbolID = avilableSymbols[avilableSymbols.Count - 1].GetComponent<Symbol>().symbolID;

        GameObject newSymbol = null;
        Symbol tempSymbol = null;
        // Example: _addComboNum 3 with 5 candidates replaces the first 3.
        int max = Mathf.Min(_addComboNum, avilableSymbols.Count);

        for (int i = 0; i < max; i++)
        {
            tempSymbol = avilableSymbols[i].GetComponent<Symbol>();

            // The old symbol is removed from the list and its replacement appended, so list order
            // changes. The old GameObject stays on screen until NewSymbolAddComboSkill destroys
            // it.
            _buffParas.symbolListA.Remove(avilableSymbols[i]);
            newSymbol = _buffParas.card.GenerateSymbolGOByID(_addSymbolID, Vector2.zero);

            newSymbol.transform.position = avilableSymbols[i].transform.position;
            newSymbol.transform.localScale = avilableSymbols[i].transform.localScale;
            newSymbol.transform.localRotation = avilableSymbols[i].transform.localRotation;

            // Copies the old symbol's position, scale and rotation, and stays hidden until the
            // effect arrives.
            newSymbol.SetActive(false);
            newSymbol.GetComponent<Symbol>().IsBornBySkill = true;

            _buffParas.symbolListA.Add(newSymbol);
            _oldSymbols.Add(tempSymbol);
            _newSymbols.Add(newSymbol);
        }

        // Runs after the list swap so matched state reflects the new symbols.
        cardController.UpdateMatchedSymbol();

        if(didFake)
        {
            StartCoroutine(AddComboVFX());
        }
        else
        {
            
            StartCoroutine(NewSymbolAddComboSkillVFX());
        }
    }

    /// <summary>
    /// Waits one frame, then destroys surplus early effects from the end of vfxList. Example: 3
    /// launched for 2 replacements destroys the last one. The rest fly from where they are to the
    /// new symbols.
    /// </summary>
    IEnumerator AddComboVFX()
    {
        yield return null;
        var cardController = BattleManager.Instance.cardController;

        StartCoroutine(NewSymbolAddComboSkill());

        while(vfxList.Count > _newSymbols.Count)
        {
            var tempGO = vfxList[vfxList.Count - 1];
            Destroy(tempGO);
            vfxList.RemoveAt(vfxList.Count - 1);
        }

        for (var i = 0; i < _newSymbols.Count; i++)
        {
            var controlPoint1 =new Vector3(vfxList[i].transform.position.x, vfxList[i].transform.position.y, 0f);
            var controlPoint2 = i % 2 == 0 ? new Vector3(_newSymbols[i].transform.position.x - move_ease_control_offset, _newSymbols[i].transform.position.y, _newSymbols[i].transform.position.z) : new Vector3(_newSymbols[i].transform.position.x, _newSymbols[i].transform.position.y - move_ease_control_offset, _newSymbols[i].transform.position.z);

            var ltPath = new LTBezierPath(new[] { vfxList[i].transform.position, controlPoint2, controlPoint1, _newSymbols[i].transform.position });
            LeanTween.move(vfxList[i], ltPath, fly_vfx_move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
            Destroy(vfxList[i], destroy_time);

            yield return new WaitForSeconds(wait_duration);
        }

        // Input is re-enabled after the last effect has launched.
        StartCoroutine(cardController.DelayEnableInput());
    }

    /// <summary>
    /// Same staggered flight as AddComboVFX, but each effect is freshly spawned at the character's
    /// position.
    /// </summary>
    IEnumerator NewSymbolAddComboSkillVFX()
    {
        yield return null;
        var cardController = BattleManager.Instance.cardController;

        StartCoroutine(NewSymbolAddComboSkill());
        GameObject flyVFX = null;
        for (var i = 0; i < _newSymbols.Count; i++)
        {
            flyVFX = Instantiate(vfx1_resource.gameObject);
            flyVFX.transform.SetParent(dobbleInBattle.transform);
            flyVFX.transform.localScale = Vector3.one;
            flyVFX.transform.position = _buffParas.dobbleChracterPosition;

            var controlPoint1 = i % 2 == 0 ? new Vector3(_buffParas.dobbleChracterPosition.x, _buffParas.dobbleChracterPosition.y + move_ease_control_offset, 0f) : new Vector3(_buffParas.dobbleChracterPosition.x + move_ease_control_offset, _buffParas.dobbleChracterPosition.y, 0f);
            var controlPoint2 = i % 2 == 0 ? new Vector3(_newSymbols[i].transform.position.x - move_ease_control_offset, _newSymbols[i].transform.position.y, _newSymbols[i].transform.position.z) : new Vector3(_newSymbols[i].transform.position.x, _newSymbols[i].transform.position.y - move_ease_control_offset, _newSymbols[i].transform.position.z);

            var ltPath = new LTBezierPath(new[] { flyVFX.transform.position, controlPoint2, controlPoint1, _newSymbols[i].transform.position });
            LeanTween.move(flyVFX, ltPath, fly_vfx_move_time).setOrientToPath(true).setEase(LeanTweenType.easeInOutQuad);
            buffVFXList.Add(flyVFX);
            Destroy(flyVFX, destroy_time);

            yield return new WaitForSeconds(wait_duration);
            
        }

        StartCoroutine(cardController.DelayEnableInput());
    }

    IEnumerator NewSymbolAddComboSkill()
    {
        // Delays the first reveal by the flight time so it coincides with the arrival of the first
        // effect.
        yield return new WaitForSeconds(fly_vfx_move_time);
        var cardController = BattleManager.Instance.cardController;

        Symbol tempSymbol = null;
        for (var i = 0; i < _newSymbols.Count; i++)
        {
            _newSymbols[i].SetActive(true);
            tempSymbol = _newSymbols[i].GetComponent<Symbol>();

            tempSymbol.SymbolState = Symbol.ESymbolState.IDLE;

            tempSymbol.SetBattleConfigs();


            var blinkVFX = Instantiate(vfx2_resource.gameObject);
            blinkVFX.transform.SetParent(dobbleInBattle.transform);
            blinkVFX.transform.localScale = Vector3.one;
            blinkVFX.transform.position = _newSymbols[i].transform.position;
            buffVFXList.Add(blinkVFX);
            Destroy(blinkVFX, destroy_time);

            yield return new WaitForSeconds(wait_duration);
            // The old symbol is destroyed only after its replacement is shown and the gap has
            // passed, so the slot is never empty.
            _oldSymbols[i].DestroySymbol(false);
        }

        _newSymbols.Clear();
        _oldSymbols.Clear();

        StartCoroutine(DelayDestroyVFXList());
        dobbleSkill.PRIMITIVE_QUIT_EFFECT();
        dobbleSkill.ToggleCurrentSkills(false, null);
    }

    IEnumerator DelayDestroyVFXList()
    {
        // Runs 0.1 s after the timed Destroy calls would have fired, then clears whatever is still
        // listed.
        yield return new WaitForSeconds(destroy_time + 0.1f);

        foreach(var go in buffVFXList)
        {
            Destroy(go);
        }
        buffVFXList.Clear();

        foreach(var go in vfxList)
        {
            Destroy(go);
        }
        vfxList.Clear();
    }
}

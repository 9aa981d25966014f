/*
 * Holds one character's property data and its equipped skills, and passes battle calls on to each
 * skill. InitSkill hands the battle context to every skill and UpdateSkills ticks each one.
 * IsSkillEffectProcess reports whether any active skill is still running its effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class DobbleCharacter 
{
    public DobbleCharacterProperty  property        = new DobbleCharacterProperty();
    public List<DobbleSkill>        equipedSkill    { get; set; }

    public DobbleCharacter()
    {
        // The 5 is only the list's starting capacity, so more than five skills can still be added.
        equipedSkill = new List<DobbleSkill>(5);
    }

    public void SetPropertyData(DobbleCharacterProperty property)
    {
        if(property == null)
            return;

        if(this.property != null)
            this.property = null;

        this.property = property;
    }

    /// <summary>
    /// The level is written onto the passed object itself, so any other holder of that same
    /// instance sees the new level.
    /// </summary>
    public void SetPropertyData(DobbleCharacterProperty property, int newLevel)
    {
        if(property == null)
            return;

        if(this.property != null)
            this.property = null;

        this.property = property;
        this.property.level = newLevel;
    }

    public void AddSkill(DobbleSkill skill)
    {
        equipedSkill.Add(skill);
    }

    public void UpdateSkills()
    {
        // The count is read once, so skills added during this loop are not updated until the next
        // call.
        for(int i = 0, size = equipedSkill.Count; i < size; ++i)
        {
            equipedSkill[i].UpdateSkill();
        }
    }

    public void InitSkill(DobbleInBattle dobbleInBattle)
    {
        for(int i = 0, size = equipedSkill.Count; i < size; ++i)
        {
            equipedSkill[i].InitSkill(dobbleInBattle);
        }
    }

    public bool IsSkillEffectProcess()
    {
        for(int i = 0; i < equipedSkill.Count; ++i)
        {
            // Passive skills are never checked, so only an active skill with a running effect
            // returns true.
            if(equipedSkill[i].CurrSkillType == DobbleSkill.ESkillType.ACTIVE 
            && equipedSkill[i].IsSkillEffectProcess)
            {
                return true;
            }
        }
        return false;
    }

    public override string ToString()
    {
        return property.ToString();
    }

}

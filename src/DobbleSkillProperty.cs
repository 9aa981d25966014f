public class DobbleSkillProperty : DobbleProperty
{
    public DobbleSkillProperty()
    {
        id = -1;
        level = -1;
        characterID = string.Empty;
        name = string.Empty;
        description = string.Empty;
        icon = string.Empty;
        castVFX = string.Empty;
        selectable = -1;
        levelUpGold = -1;
        levelUpCard = -1;
        levelUpReward = -1;
        initialSkillState = ESkillState.CHAOS;
        cooldown = -1;
        block = -1;
        castDuration = -1;
        castCooldown = -1;
        castNumber = -1;
        buffDuration = -1;
        scoreRate = -1;
        attackPower = -1;
        dobbleStar = -1;
        powerParameters = new string[0];
        powerParameterNames = new string[0];
        equipedSlot = -1;
    }

    public DobbleSkillProperty(DobbleSkillProperty source)
    {
        id = source.id;
        level = source.level;
        characterID = source.characterID;
        name = source.name;
        description = source.description;
        icon = source.icon;
        castVFX = source.castVFX;
        selectable = source.selectable;
        levelUpGold = source.levelUpGold;
        levelUpCard = source.levelUpCard;
        levelUpReward = source.levelUpReward;
        initialSkillState = source.initialSkillState;
        cooldown = source.cooldown;
        block = source.block;
        castDuration = source.castDuration;
        castCooldown = source.castCooldown;
        castNumber = source.castNumber;
        buffDuration = source.buffDuration;
        scoreRate = source.scoreRate;
        attackPower = source.attackPower;
        dobbleStar = source.dobbleStar;
        powerParameters = (string[])source.powerParameters.Clone();
        powerParameterNames = (string[])source.powerParameterNames.Clone();
        skillType = source.skillType;
        skillCastType = source.skillCastType;
        isActivated = source.isActivated;
        isEquiped = source.isEquiped;
        equipedSlot = source.equipedSlot;
    }

    public int id { get; set; }
    public int level { get; set; }
    public string characterID { get; set; }
    public string name { get; set; }
    public string description { get; set; }
    public string icon { get; set; }
    public string castVFX { get; set; }
    public int selectable { get; set; }
    public int levelUpGold { get; set; }
    public int levelUpCard { get; set; }
    public int levelUpReward { get; set; }
    public ESkillState initialSkillState { get; set; }
    public float cooldown { get; set; }
    public float block { get; set; }
    public float castDuration { get; set; }
    public float castCooldown { get; set; }
    public int castNumber { get; set; }
    public float buffDuration { get; set; }
    public string[] powerParameters { get; set; }
    public string[] powerParameterNames { get; set; }
    public float scoreRate { get; set; }
    public float attackPower { get; set; }
    public int dobbleStar { get; set; }
    public DobbleSkill.ESkillType skillType { get; set; }
    public ESkillCastType skillCastType { get; set; }
    public bool isActivated { get; set; }
    public bool isEquiped { get; set; }
    public int equipedSlot { get; set; }

    public override string ToString()
    {
        string enter = ". ";
        string textInfo = "My name is " + id.ToString() + '-' + name + enter;
        textInfo += "I'm " + level.ToString() + " level old" + enter;
        textInfo += "I can " + description + enter;
        textInfo += "I am a " + skillType.ToString() + " " + skillCastType.ToString() + " skill" + enter;
        return textInfo;
    }
}

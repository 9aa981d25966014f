/*
 * Serializable symbol template record; chapter, weight and value start at 1 and the strings start
 * empty.
 */
using System;

[Serializable]
public class SymbolTemplateInfo
{
    public string id = string.Empty;
    public string name = string.Empty;
    public string description = string.Empty;
    public string art = string.Empty;
    public int chapter = 1;
    public int weight = 1;
    
    public int value = 1;
}

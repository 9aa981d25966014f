/*
 * Declares four rival match kinds; Null comes first, so it is the default value.
 */
using Dobble.Net;

public enum ERivalMatchType { Null, World, Bot, Friend }

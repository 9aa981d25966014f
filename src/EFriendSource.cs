using System;

// Where a friend comes from; a friend found through several sources carries each flag.
[Flags]
public enum EFriendSource
{
    None = 0,
    PlayReal = 1,
    FaceBook = 2,
    PlayFab = 4,
}

// Inspector data of a DialogLine (FPDialog.cs): who speaks, and in what box. Nothing reads them yet.

[System.Serializable]
public class DialogCharacter
{
}

[System.Serializable]
public class DialogBoxType
{
}

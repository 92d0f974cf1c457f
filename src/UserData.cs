/*
 * Serializable user record that holds a list of MamechishikiData entries.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UserData{
    public List<MamechishikiData> mamechishikis = new List<MamechishikiData>();
}

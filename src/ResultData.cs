/*
 * Serializable response holder whose fields all start non-null: result, message, errors and
 * StageData.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ResultData
{
    public string result = string.Empty;
    public string message = string.Empty;
    public List<string> errors = new List<string>();
    public StageData data = new StageData();
}

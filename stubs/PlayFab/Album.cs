// Stand-in for the PlayFab client SDK's cloud-script models (ExecuteCloudScript is in PlayFab.cs).
namespace PlayFab.ClientModels
{
    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
        public object FunctionParameter;
        public CloudScriptRevisionOption? RevisionSelection;
        public bool? GeneratePlayStreamEvent;
    }

    public enum CloudScriptRevisionOption { Live, Latest, Specific }

    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public object FunctionResult;
    }
}

namespace Portal.Api.Contract
{
    public class PipeNames
    {
        /// <summary>
        /// Gets the name of the pipe with which the named pipe is supposed to be established.
        /// Should not be used in other cases.
        /// </summary>
        /// <returns></returns>
        public static string GetPortalPipeName(string processName, int processId)
        {
            // Name and id are joined by a semicolon, e.g. "Portal" and 42 give "Portal;42".
            return $"{processName};{processId}";
        }
    }
}

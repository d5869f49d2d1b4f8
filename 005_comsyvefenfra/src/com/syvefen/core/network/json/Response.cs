/*
 * Serves as the base for incoming messages: "m" holds the request type code and "r" an error code,
 * where only 0 counts as success. Execute and ExecuteFailed do nothing unless a subclass overrides
 * them.
 */
namespace com.syvefen.core.network.json
{
    public class Response
    {
        [Newtonsoft.Json.JsonProperty("m")]
        public int RequestType;
        [Newtonsoft.Json.JsonProperty("r")]
        public int ErrorCode;

        public virtual void Execute() { }
        public virtual void ExecuteFailed() { }

        public bool Success()
        {
            return ErrorCode == 0;
        }
    }

    public class SimpleResponse : Response
    {
        public override void Execute()
        {
            
        }

        public override void ExecuteFailed()
        {
            
        }
    }
}

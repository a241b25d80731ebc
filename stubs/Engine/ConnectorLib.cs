// Stand-in for Crowd Control's connector library: the JSON messages that the app and the mod exchange.
namespace ConnectorLib.JSON
{
    public class EffectRequest
    {
        public int id;
        public string code;
    }

    public enum EffectStatus { Success, Failure, Unavailable, Retry, Finished }

    public class EffectResponse
    {
        public int id;
        public EffectStatus status;
        public string message;

        public EffectResponse(int id, EffectStatus status, string message = null)
        {
            this.id = id;
            this.status = status;
            this.message = message;
        }

        public static EffectResponse Failure(int id, string message) => new(id, EffectStatus.Failure, message);

        public static EffectResponse Unavailable(int id, string message) => new(id, EffectStatus.Unavailable, message);

        public static EffectResponse Retry(int id, string message) => new(id, EffectStatus.Retry, message);

        public static EffectResponse Finished(int id) => new(id, EffectStatus.Finished);
    }
}

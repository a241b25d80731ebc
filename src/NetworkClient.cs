namespace CrowdControl;

// The link to the Crowd Control app.
public class NetworkClient
{
}

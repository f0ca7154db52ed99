// One request to the lobby on its way: the game's request and the HTTP request that carries it.
public class WWWRequest
{
    public Request request;
    public HTTP.Request www;

    public WWWRequest(Request request, HTTP.Request www)
    {
        this.request = request;
        this.www = www;
    }

    public override string ToString()
    {
        return www.InfoString(false);
    }
}

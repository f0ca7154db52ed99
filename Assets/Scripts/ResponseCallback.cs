// Called with a request whose answer has come.
public delegate void ResponseCallback(WWWRequest response);

// Receiver of server messages: every Net_ST call names one, and its reply comes back here.
public interface MonoBehaviour_Event
{
    void Event(MSG_TYPE _msg_type, MSG_paser _msg);
}

// Plain sender token for coroutine calls (the reply is read with Net_ST.Receive_Coroutine).
public class ScriptNet : MonoBehaviour_Event
{
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
    }
}

public class Net_Result
{
    public bool IsSuccess;
}

/*
 * Holds one received game request: the prefixed sender id, the graph request id used for deletion,
 * and the request data kept as its type.
 */
using System.Linq;
using UnityEngine;

public class SocialRequest {

    public string m_fromId;
    public string m_requestId;
    public string m_idType;
    public SocialRequest() {
    }

    public SocialRequest(string from,string id,string type) {
        m_fromId = from;
        m_idType = type;
        m_requestId = id;
    }
}

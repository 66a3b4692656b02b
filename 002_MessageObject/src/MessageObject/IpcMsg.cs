/*
 * A serializable message holding a header, type, result code, result text and extra string pairs;
 * IsTrue is true only when the result code is "0".
 */
using System;
using System.Collections.Generic;

namespace MessageObject
{
    [Serializable]
    public class IpcMsg
    {
        public string msgHead;
        public string msgType;
        public string rtnResut;
        public string rtnMsg;
        public Dictionary<string, string> rtnExtends;

        public bool IsTrue()
        {
            return this.rtnResut == "0" ? true : false;
        }
    }
}

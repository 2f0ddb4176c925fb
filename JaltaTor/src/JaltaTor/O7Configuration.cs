/*
 * Data classes that JsonUtility fills from the external configuration JSON by matching field
 * names, so the abbreviated names must stay identical to the JSON keys; JALNERIA reads only gE.dT.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JaltaTor
{
    [Serializable]
    public class GE
    {
        public string dT;
        public string bLS;
        public string eS;
    }

    [Serializable]
    public class AAPC
    {
        public string pId;
        public string lT;
    }
    
    
    [Serializable]
    public class O7Configuration
    {
        public List<object> sOV2;
        public GE gE;
        public List<object> ps;
        public List<AAPC> aAPCs;
        public List<object> bIs;
    }
}

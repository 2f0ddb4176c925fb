/*
 * Immutable carrier for one analytics event: the constructor takes all ten values at once,
 * read-only properties expose them, and JALNERIA.AnalyticEvent forwards them in the same order to
 * the native interface.
 */
namespace JaltaTor
{

    public class O7AnalyticEvent
    {
        private string _eventId;
        private string _groupId;
        private string _param1;
        private string _param2;
        private long   _param3;
        private long   _param4;
        private string _param5;
        private long   _res;
        private string _data;

        /// <summary>
        /// The parameter order is the slot order that O7Analytics fills: two ids, two string
        /// params, two long params, a fifth string param, a long result, a data string and the
        /// on-demand flag. Nothing is validated, so null strings pass straight through.
        /// </summary>
        public O7AnalyticEvent(string eventId,
            string groupId,
            string param1,
            string param2,
            long param3,
            long param4,
            string param5,
            long res,
            string data,
            bool isOnDemand)
        {
            _eventId    = eventId;
            _groupId    = groupId;
            _param1     = param1;
            _param2     = param2;
            _param3     = param3;
            _param4     = param4;
            _param5     = param5;
            _res        = res;
            _data       = data;
            _isOnDemand = isOnDemand;
        }

        public string EventId
        {
            get => _eventId;
        }

        public string GroupId
        {
            get => _groupId;
        }

        public string Param1
        {
            get => _param1;
        }

        public string Param2
        {
            get => _param2;
        }

        public long Param3
        {
            get => _param3;
        }

        public long Param4
        {
            get => _param4;
        }

        public string Param5
        {
            get => _param5;
        }

        public long Res
        {
            get => _res;
        }

        public string Data
        {
            get => _data;
        }

        public bool IsOnDemand
        {
            get => _isOnDemand;
        }

        private bool _isOnDemand;
        /// <summary>
        /// Debug text with short keys, one per field in constructor order; AnalyticEvent logs it
        /// only in debug builds.
        /// </summary>
        public override string ToString()
        {            
            return $"*** Vessel event : " +
                   $"eid : {_eventId}, " +
                   $"gid : {_groupId}, " +
                   $"p1 : {_param1}, " +
                   $"p2 : {_param2}, " +
                   $"p3 : {_param3}, " +
                   $"p4 : {_param4}, " +
                   $"p5 : {_param5}, " +
                   $"res : {_res}, " +
                   $"data : {_data}, " +
                   $"on-demand : {_isOnDemand}";
        }
    }
}

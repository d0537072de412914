/*
 * Clears the Dirty flag on every field of a ReadResponse in place and hands back the same
 * instance.
 */
using iService.Connector.Model;

namespace iService.Helpers
{
    public class ReadResponseReset
    {
        private readonly ReadResponse _readResponse;

        public ReadResponseReset(ReadResponse readResponse)
        {
            _readResponse = readResponse;
        }

        public ReadResponse UpdateFields()
        {
            // A null response is returned as null without an error.
            if (_readResponse == null)
                return null;

            foreach (var field in _readResponse.Fields)
            {
                field.Dirty = false;
            }
            return _readResponse;
        }
    }
}

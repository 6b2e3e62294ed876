/*
 * Holds a batch of responses and looks them up by exact response type or by a string key that maps
 * to a position in the array.
 */
using System.Collections.Generic;
using System.Linq;
using Agatha.Common;

namespace Agatha.Common
{
    public class ReceivedResponses
    {
        #region Private Attributes

        private readonly Response[] responses;
        private readonly Dictionary<string, int> keyToResultPositions;

        #endregion Private Attributes

        #region Public Constructors

        public ReceivedResponses(Response[] responses)
            : this(responses, new Dictionary<string, int>())
        {
        }

        /// <summary>
        /// Each key must map to a valid index into responses; the one-argument constructor passes
        /// an empty map, so every keyed lookup then fails.
        /// </summary>
        public ReceivedResponses(Response[] responses, Dictionary<string, int> keyToResultPositions)
        {
            this.responses = responses;
            this.keyToResultPositions = keyToResultPositions;
        }

        #endregion Public Constructors

        #region Public Methods and Operators

        public virtual TResponse Get<TResponse>() where TResponse : Response
        {
            var responseType = typeof(TResponse);
            // Single matches the exact runtime type, so it throws if no response or several
            // responses of that type are present; subclasses do not match.
            return (TResponse)responses.Single(r => r.GetType().Equals(responseType));
        }

        public virtual TResponse Get<TResponse>(string key) where TResponse : Response
        {
            return (TResponse)responses[keyToResultPositions[key]];
        }

        public virtual bool HasResponse<TResponse>() where TResponse : Response
        {
            // OfType also counts subclasses, so this can return true where Get<TResponse>()
            // throws.
            return responses.OfType<TResponse>().Any();
        }

        #endregion Public Methods and Operators
    }
}

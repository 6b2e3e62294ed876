/*
 * Turns a JSON wrapper body into a RestResponse. Data gives a success whose Content is the Data's
 * ToString text, Error gives a failure with its code and message, and anything else gives null.
 */
using ValneRex.Framework;
using ValneRex.WireEntities;
using Newtonsoft.Json;

namespace Assets.Plugins.Uniject.Implementation
{
	public static class JsonWrapperDeserialization
	{
		public static RestResponse ToUnwrappedRestResponse(this string content)
		{
            var ret = new RestResponse { IsSuccess = false };

		    ResponseWrapper responseWrapper = null;
            if (!string.IsNullOrEmpty(content))
		    {
		        // Malformed or mismatched JSON is swallowed, which leaves the wrapper null, so the
		        // method returns null instead of throwing.
		        try
		        {
		            responseWrapper = JsonConvert.DeserializeObject<ResponseWrapper>(content);
		        }
		        catch (JsonReaderException)
		        {   
		        }
		        catch (JsonSerializationException)
                {
                }
		    }

            // Data is checked first, so a wrapper holding both Data and Error counts as success.
            if (responseWrapper != null && responseWrapper.Data != null)
            {
                ret.IsSuccess = true;
                ret.Content = responseWrapper.Data.ToString();
            }
            else if (responseWrapper != null && responseWrapper.Error != null)
            {
                ret.StatusCode = responseWrapper.Error.Code;
                if (responseWrapper.Error.Message != null)
                {
                    ret.ErrorDetails = responseWrapper.Error.Message.ToString();
                }
            }
            else
            {
                ret = null;
            }
			return ret;
		}
	}
}

/*
 * Stores a service name and a remote-services object, and builds full URLs by appending a method
 * path to that object's endpoint.
 */
using System;

namespace GalsaNia.Core.WebServices
{
    public class BaseService
    {
        private IRemoteServices remoteServices;
        public IRemoteServices RemoteServices
        {
            get { return remoteServices; }
            private set { remoteServices = value; }
        }

        private String name;
        public String Name
        {
            get { return name; }
            private set { name = value; }
        }

        public BaseService(IRemoteServices remoting, String name)
        {
            Name = name;
            this.RemoteServices = remoting;
        }


        public String BuildUrl(String methodUrl)
        {
            // Plain concatenation with no separator added, so endpoint "api" plus "/users" gives
            // "api/users".
            return this.RemoteServices.Endpoint + methodUrl;
        }
    }
}

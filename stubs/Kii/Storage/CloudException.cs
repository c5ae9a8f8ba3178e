// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): CloudException, a failed call with its HTTP status.
using System;

namespace KiiCorp.Cloud.Storage
{
    public class CloudException : Exception
    {
        public int Status { get; private set; }

        internal CloudException(int status, string body) : base(body)
        {
            Status = status;
        }
    }
}

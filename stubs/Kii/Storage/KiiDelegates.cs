// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): the callback delegates of the asynchronous calls.
using System;
using System.IO;

namespace KiiCorp.Cloud.Storage
{
    public delegate void KiiCallback(Exception e);
    public delegate void KiiUserCallback(KiiUser user, Exception e);
    public delegate void KiiObjectCallback(KiiObject obj, Exception e);
    public delegate void KiiObjectBodyDownloadCallback(KiiObject obj, Stream outputStream, Exception e);
    public delegate void KiiQueryCallback<T>(KiiQueryResult<T> result, Exception e);
    public delegate void KiiGroupCallback(KiiGroup group, Exception e);
    public delegate void KiiCheckSubscriptionCallback(KiiSubscribable target, bool isSubscribed, Exception e);
    public delegate void KiiSubscriptionCallback(KiiSubscribable target, Exception e);
    public delegate void KiiServerCodeEntryCallback(KiiServerCodeEntry entry, KiiServerCodeEntryArgument argument, KiiServerCodeExecResult execResult, Exception e);
}

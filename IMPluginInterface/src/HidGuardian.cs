/*
 * Data shapes for a request and reply exchange: a request carrying a header, hardware ids, device
 * and instance ids and a process id; a response that allows or denies it; and a confirmation with
 * a code and message.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IMPluginInterface
{
    internal class Header
    {
        public Guid Id { get; internal set; } = new Guid();
        public string Kind { get; internal set; }
    }

    internal class HidGuardianRequest
    {
        public Header Header { get; internal set; }
        public List<string> HardwareIds { get; internal set; }
        public string DeviceId { get; internal set; }
        public string InstanceId { get; internal set; }
        public int ProcessId { get; internal set; }
    }

    internal class HidGuardianRequestResponse
    {
        public Header Header { get; internal set; } = new Header();
        public bool IsAllowed { get; internal set; } = false;
        public bool IsPermanent { get; internal set; }

        /// <summary>
        /// Puts the request's id into the response header so the reply matches its request; without
        /// that argument the decision is marked permanent.
        /// </summary>
        internal HidGuardianRequestResponse(Guid RequestId, bool IsAllowed, bool IsPermanent = true)
        {
            Header.Id = RequestId;
            this.IsAllowed = IsAllowed;
            this.IsPermanent = IsPermanent;
        }
    }

    internal class HidGuardianConfirmation
    {
        public Header Header { get; internal set; } = new Header();
        public int Code { get; internal set; } = 0;
        public string Message { get; internal set; }
    }
}

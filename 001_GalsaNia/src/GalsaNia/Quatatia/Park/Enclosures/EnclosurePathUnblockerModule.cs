/*
 * Specializes path unblocking for an enclosure. The cells to clear come from the enclosure
 * container's valid worker cells. Each EnclosureExtendedMessage on the bus triggers another
 * UnblockPath pass. The bus subscription is taken in the constructor and held until Dispose
 * releases it.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Game;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Paths;
using UnityEngine;

namespace GalsaNia.Quatatia.Park.Enclosures
{
    public class EnclosurePathUnblockerModule : PathUnblockerModule, IDisposable
    {
        private IMessageBus _messageBus;

        private MessageSubscriptionToken _token;

        private EnclosureContainerModule _enclosure;

        public EnclosurePathUnblockerModule(PathNetwork pathNetwork, int pathGroups, IMessageBus messageBus, EnclosureContainerModule enclosure)
            : base(pathNetwork, pathGroups)
        {
            _messageBus = messageBus;
            _enclosure = enclosure;
            // The subscription is live from construction, so extension messages reach this module
            // as soon as it exists.
            _token = _messageBus.Subscribe<EnclosureExtendedMessage>(OnEnclosureExtended);
        }

        protected override IEnumerable<Cell> GetOccupiedCells()
        {
            return _enclosure.GetValidWorkerCells();
        }

        protected virtual void OnEnclosureExtended(EnclosureExtendedMessage msg)
        {
            // The message's enclosure is not compared with this module's, so an extension message
            // for any enclosure triggers a pass here.
            UnblockPath();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Releasing the token ends the subscription, so OnEnclosureExtended no longer runs
            // after disposal.
            _token.Dispose();
            _token = null;
        }
    }
}

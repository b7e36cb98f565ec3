namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A security zone of a facade. Its comfort groups are its children, and locking any of them
    /// locks this zone.
    /// </summary>
    public class SecurityGroup : Group
    {
        public override Facade Facade
        {
            get
            {
                return base.Facade;
            }
            set
            {
                // Facade membership is kept on both sides: the security group leaves the old
                // facade's SecurityZones before joining the new one's.
                if (base.Facade != null)
                    base.Facade.SecurityZones.Remove(this);
                base.Facade = value;
                if (base.Facade != null)
                    base.Facade.SecurityZones.Add(this);
            }
        }

        public SecurityGroup(BuCo buco)
            : base(buco)
        {
            Type = GroupType.Security;
        }

        public SecurityGroup(BuCo buco, string id)
            : base(buco, id)
        {
            Type = GroupType.Security;
        }

        public override bool Lock(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true &&
                controller.Block(this, ClientBlockType.SecurityBlock, Actuator.PositionSecure, Actuator.PositionSecure) == true)
            {
                return true;
            }

            return false;
        }
        public override bool UnLock(IBuCoController controller)
        {
            if (controller != null && controller.Connected == true)
            {
                controller.UnBlock(this, ClientBlockType.SecurityBlock);
                return true;
            }

            return false;
        }
    }
}

/*
 * A Message with code 105 that describes one route: its name, code, description, tags, nullable
 * status flags and links to other routes. Two integer bit fields drive the computed flags.
 * RouteFlags gives IsPrimary (bit 1) and IsBlocked (bit 4), and RouteState gives IsRouteEnabled
 * (bit 1) and IsRouteHalted (bit 2). A null field reads as 0, so every computed flag is false
 * until its field is set.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class RouteMessage : Message
    {
        private int? routeFlags = null;
        private string routeName = null;
        private string routeCode = null;
        private string routeDescription = null;
        public string Info = null;
        public object Tag = null;
        public int? RouteState;
        public int RouteId = 0;
        public int? RouteOrder;
        /// <summary>
        /// new bool?() is null, so each of these tri-state flags starts out unknown rather than
        /// false.
        /// </summary>
        private bool? isVisible = new bool?();
        private bool? isActive = new bool?();
        private bool? isDefault = new bool?();
        private bool? isLocked = new bool?();
        private bool? isHidden = new bool?();
        private bool? isReadOnly = new bool?();
        private bool? isExpired = new bool?();
        /// <summary>
        /// Created here and exposed with a private setter, so callers add tags to this same list
        /// instead of replacing it.
        /// </summary>
        private List<string> routeTags = new List<string>();
        public bool? IsAllowed;
        public bool IsChanged = false;
        public int Index = 0;
        /// <summary>
        /// Maps an integer key to a list of integers; the map starts empty and callers fill it.
        /// </summary>
        public Dictionary<int, List<int>> RouteLinks = new Dictionary<int, List<int>>();

        public int? RouteFlags
        {
            get
            {
                return routeFlags;
            }
            set
            {
                routeFlags = value;
            }
        }
        /// <summary>
        /// Masks RouteFlags with 1. For example, flags 5 gives 5 &amp; 1 = 1, so this is true,
        /// while flags 4 gives 0, so it is false.
        /// </summary>
        public bool IsPrimary
        {
            get
            {
                int? nullable = routeFlags;
                int num = 1;
                return (nullable.GetValueOrDefault() & num) == num;
            }
        }
        /// <summary>
        /// Masks RouteFlags with 4. For example, flags 5 gives 5 &amp; 4 = 4, so this is true,
        /// while flags 3 gives 0, so it is false.
        /// </summary>
        public bool IsBlocked
        {
            get
            {
                int? nullable = routeFlags;
                int num = 4;
                return (nullable.GetValueOrDefault() & num) == num;
            }
        }
        public string RouteName
        {
            get
            {
                return routeName;
            }
            set
            {
                routeName = value;
            }
        }

        public string RouteCode
        {
            get
            {
                return routeCode;
            }
            set
            {
                routeCode = value;
            }
        }

        public string RouteDescription
        {
            get
            {
                return routeDescription;
            }
            set
            {
                routeDescription = value;
            }
        }
        public List<string> RouteTags
        {
            get
            {
                return routeTags;
            }

            private set
            {
                routeTags = value;
            }
        }
        /// <summary>
        /// Masks RouteState with 1 and also needs a state to be present. For example, state 3 gives
        /// true here and also for IsRouteHalted, while null gives false.
        /// </summary>
        public bool IsRouteEnabled
        {
            get
            {
                int? nullable = RouteState;
                int num = 1;
                return (nullable.GetValueOrDefault() & num) == num && nullable.HasValue;
            }
        }
        /// <summary>
        /// Masks RouteState with 2. For example, state 2 gives true, state 1 gives false, and null
        /// gives false.
        /// </summary>
        public bool IsRouteHalted
        {
            get
            {
                int? nullable = RouteState;
                int num = 2;
                return (nullable.GetValueOrDefault() & num) == num && nullable.HasValue;
            }
        }

        public bool? IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
            }
        }
        public bool? IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        public bool? IsDefault
        {
            get
            {
                return isDefault;
            }
            set
            {
                isDefault = value;
            }
        }
        public bool? IsLocked
        {
            get
            {
                return isLocked;
            }
            set
            {
                isLocked = value;
            }
        }
        public bool? IsHidden
        {
            get
            {
                return isHidden;
            }
            set
            {
                isHidden = value;
            }
        }
        public bool? IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }
        public bool? IsExpired
        {
            get
            {
                return isExpired;
            }
            set
            {
                isExpired = value;
            }
        }

        public RouteMessage()
        {
            Code = 105;
        }

        /// <summary>
        /// string.Format writes a null RouteName as empty text. For example, a route with no name
        /// and id 7 reads "RouteName: ; RouteID: 7".
        /// </summary>
        public override string ToString()
        {
            return string.Format("RouteName: {0}; RouteID: {1}", RouteName, RouteId);
        }
    }
}

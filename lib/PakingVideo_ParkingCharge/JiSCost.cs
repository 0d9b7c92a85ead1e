using System;
using System.Collections.Generic;
using ACS_Parking.Model;

namespace PakingVideo_ParkingCharge
{
    /// <summary>The fees of a stay by the charge rules of temporary cars (UserType '1').</summary>
    public static class JiSCost
    {
        public static List<tc_chargerule> Rules = new List<tc_chargerule>();

        public static void Init()
        {
            Rules = new ACS_Parking.BLL.tc_chargerule().GetModelList("UserType='1'");
        }

        /// <summary>
        /// Minutes are rounded up; up to FreeMinutes the stay is free. Each whole day costs
        /// DayMaxMoney; the rest costs FirstMoney for the first FirstMinutes, then UnitMoney for each
        /// started UnitMinutes, at most DayMaxMoney (0: no cap). What was paid is taken off, never
        /// below 0.
        /// </summary>
        public static decimal Money(DateTime inTime, DateTime outTime, tc_chargerule rule, decimal paid)
        {
            int minutes = (int)Math.Ceiling((outTime - inTime).TotalMinutes);
            decimal fee = 0;
            if (minutes > rule.FreeMinutes)
                fee = minutes / 1440 * (rule.DayMaxMoney > 0 ? rule.DayMaxMoney : Part(rule, 1440)) + Part(rule, minutes % 1440);
            return Math.Max(0, fee - paid);
        }

        static decimal Part(tc_chargerule rule, int minutes)
        {
            if (minutes <= 0)
                return 0;
            decimal fee = rule.FirstMoney;
            if (minutes > rule.FirstMinutes)
                fee += Math.Ceiling((decimal)(minutes - rule.FirstMinutes) / rule.UnitMinutes) * rule.UnitMoney;
            return rule.DayMaxMoney > 0 ? Math.Min(fee, rule.DayMaxMoney) : fee;
        }
    }
}

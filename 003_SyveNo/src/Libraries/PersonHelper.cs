using Common;

namespace SyveNo.Libraries
{
    public static class PersonHelper
    {
        /// <summary>
        /// Whole years from the birth date to today.
        /// </summary>
        public static int GetAgeByBirthdate(DateOnly birthdate) => DateTimeHelper.GetAge(birthdate);
    }
}

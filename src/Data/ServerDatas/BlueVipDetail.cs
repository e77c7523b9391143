/*
 * Plain holder for five 64-bit times with no reader; each stays 0 until some code assigns it.
 */
namespace DataStructure
{
    public class BlueVipDetail
    {
        public long mServerTime;
        public long mVipValidTime;
        public long mYearVipValidTime;
        public long mSuperVipValidTime;   
        public long mExpandVipValidTime;
        
    }
}

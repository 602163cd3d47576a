/* 사용한 쿠폰 목록. 아직 읽는 곳이 없다. */
public class UsedCouponList
{
}

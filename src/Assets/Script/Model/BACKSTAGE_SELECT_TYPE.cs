// The back end a debug build talks to, picked in the dev menu (AMeauCtl); it also shifts the debug subscription SKUs (IapUtil).
public enum BACKSTAGE_SELECT_TYPE
{
    invalid,
    test,
    dev,
    num,
    curr_product_id
}

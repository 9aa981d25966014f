// The names equal the dobble ids of the configs.
public enum DobbleCardID
{
    NULL,
    Dobble_1,
    Dobble_2,
    Dobble_3,
    Dobble_4,
    Dobble_5,
    Dobble_6,
    Dobble_7,
    Dobble_8,
    Dobble_9,
    Dobble_10,
    Dobble_12,
}

// The names equal the power ids of the configs.
public enum PowerCardID
{
    NULL,
    Power_1,
    Power_2,
    Power_3,
    Power_4,
    Power_5,
    Power_6,
    Power_7,
    Power_8,
    Power_9,
    Power_10,
}

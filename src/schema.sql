create table t_set_entity (
    name nvarchar(100) not null primary key,
    role_script nvarchar(4000) null,
    bussiness_config nvarchar(400) null
);
create table t_set_datagrid (
    name nvarchar(100) not null,
    EntityName nvarchar(100) null,
    entity nvarchar(100) null,
    iOrder int null
);

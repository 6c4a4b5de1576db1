-- Schema and seed data of dmeo040225; setup.sh loads it with -v photo=<absolute path of photo.png>.
-- Passwords are stored as bcrypt hashes (pgcrypto's crypt), which the login checks.
CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE roles (
    id integer PRIMARY KEY,
    name text NOT NULL
);

CREATE TABLE users (
    id serial PRIMARY KEY,
    role_id integer NOT NULL REFERENCES roles (id),
    fio text NOT NULL,
    login text NOT NULL UNIQUE,
    password text NOT NULL,
    photopath text NOT NULL,
    lastlogin timestamp without time zone,
    logorno boolean NOT NULL DEFAULT false
);

CREATE TABLE services (
    id serial PRIMARY KEY,
    name text NOT NULL,
    cost text NOT NULL
);

CREATE TABLE orders (
    id integer PRIMARY KEY,
    code text NOT NULL,
    orderdata timestamp without time zone NOT NULL,
    ordertime time without time zone NOT NULL,
    user_id integer NOT NULL REFERENCES users (id),
    status text NOT NULL,
    prokattime integer NOT NULL
);

CREATE TABLE orders_services (
    id serial PRIMARY KEY,
    order_id integer NOT NULL REFERENCES orders (id),
    service_id integer NOT NULL REFERENCES services (id)
);

INSERT INTO roles (id, name) VALUES
    (1, 'Клиент'),
    (2, 'Продавец'),
    (3, 'Старший смены'),
    (4, 'Администратор');

INSERT INTO users (role_id, fio, login, password, photopath, lastlogin, logorno) VALUES
    (1, 'Иванов Иван Иванович', 'client', crypt('client', gen_salt('bf')), :'photo', '2026-12-01 09:00', true),
    (2, 'Петрова Анна Сергеевна', 'seller', crypt('seller', gen_salt('bf')), :'photo', '2026-12-02 09:30', false),
    (3, 'Сидоров Пётр Николаевич', 'senior', crypt('senior', gen_salt('bf')), :'photo', '2026-12-03 08:45', true),
    (4, 'Смирнова Ольга Викторовна', 'admin', crypt('admin', gen_salt('bf')), :'photo', NULL, false);

INSERT INTO services (name, cost) VALUES
    ('Прокат лыж', '500'),
    ('Прокат сноуборда', '700'),
    ('Инструктор', '1000'),
    ('Прокат шлема', '200');

INSERT INTO orders (id, code, orderdata, ordertime, user_id, status, prokattime) VALUES
    (1, '1/01.12.2026', '2026-12-01 10:00', '10:00', 1, 'Закрыт', 120),
    (2, '2/05.12.2026', '2026-12-05 12:30', '12:30', 1, 'Открыт', 60),
    (3, '3/08.12.2026', '2026-12-08 15:15', '15:15', 3, 'Открыт', 90);

INSERT INTO orders_services (order_id, service_id) VALUES
    (1, 1), (1, 4),
    (2, 2), (2, 3),
    (3, 1);
